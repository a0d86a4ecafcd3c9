/// <summary>
/// Protects buildings from a building special state: the state is blocked with a chance of
/// 10% per level (see Building.AddSpecialState). As a global trait it protects every building.
/// </summary>
public class SSImmunity_BuildingTrait : BuildingTrait
{
    [UnityEngine.Tooltip("The protected state; null protects from every bad state.")]
    public BuildingSpecialStateDefinition bssDef;

    public override string EffectName => "ssimmunity";

    public override bool VisualizedOnTerrain => false;

    protected override string TargetName(int[] pars)
    {
        BuildingSpecialStateDefinition target = ActualBSS(pars);
        return target != null ? target.GetPrettyName() : string.Empty;
    }

    private BuildingSpecialStateDefinition ActualBSS(int[] pars)
    {
        if (HasTargetDefRef(pars))
        {
            return TargetDefRef(pars).GED as BuildingSpecialStateDefinition;
        }
        return bssDef;
    }

    public override bool BlocksSpecialState(BuildingSpecialStateDefinition def, int[] pars)
    {
        BuildingSpecialStateDefinition target = ActualBSS(pars);
        if (target == null) return def != null && def.alignment == Alignment.Bad && !def.gameplayBased;
        return target == def;
    }
}
