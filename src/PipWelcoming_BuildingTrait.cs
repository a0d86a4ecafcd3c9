/// <summary>
/// The building welcomes creatures inside; its value is how many can be placed in it.
/// </summary>
public class PipWelcoming_BuildingTrait : BuildingTrait
{
    public int capacity = 1;

    public override int Value => capacity;

    public override string EffectName => "pipwelcoming";

    public override bool VisualizedOnTerrain => false;
}
