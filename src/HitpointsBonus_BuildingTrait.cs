/// <summary>
/// Adds its value to the hitpoints of the building.
/// </summary>
public class HitpointsBonus_BuildingTrait : BuildingTrait
{
    public int bonusHitpoints = 1;

    public override int Value => bonusHitpoints;

    public override string EffectName => "hitpointsbonus";

    public override bool VisualizedOnTerrain => false;
}
