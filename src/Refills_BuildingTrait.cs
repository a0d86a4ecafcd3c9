/// <summary>
/// Seasonal building trait: the building refills (produces again) in the selected seasons.
/// </summary>
public class Refills_BuildingTrait : BuildingTrait
{
    public SeasonSelector Selector = new SeasonSelector();

    public override string EffectName => "refills";

    public override bool VisualizedOnTerrain => false;

    protected override string TargetName(int[] pars)
    {
        return Cat.Localization.LocalizationEngine.GetText("season_" + Selector.SeasonString);
    }
}
