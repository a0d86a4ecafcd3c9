using System.Collections;

/// <summary>
/// Gives a special state (sickness, fear...) to the creatures hit; a continuous event takes it
/// back when it ends.
/// </summary>
public class SpecialStateCreatureEffect : CreatureEventEffect
{
    public CreatureSpecialStateDefinition cssDefinition;
    public int duration = -1;

    public override EffectType EffectType => EffectType.CreatureSS;

    protected override bool CanAffect(Creature target)
    {
        return target != null && cssDefinition != null;
    }

    protected override IEnumerator PerformOn(Creature target)
    {
        target.AddSpecialState(cssDefinition, duration);
        yield return null;
    }

    protected override void RevertOn(Creature target)
    {
        target.RemoveSpecialState(cssDefinition);
    }
}
