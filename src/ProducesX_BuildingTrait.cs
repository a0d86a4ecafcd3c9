/// <summary>
/// The building's output grows with the creatures placed inside: its value is added per creature.
/// </summary>
public class ProducesX_BuildingTrait : BuildingTrait
{
    public int perCreature = 1;

    public override int Value => perCreature;

    public override string EffectName => "producesx";

    public override bool VisualizedOnTerrain => false;
}
