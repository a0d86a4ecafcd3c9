using System.Collections;

/// <summary>
/// Gives a special state to the pips hit; a continuous event takes it back when it ends.
/// </summary>
public class SpecialStatePipoEffect : PipoEventEffect
{
    public CreatureSpecialStateDefinition cssDef;
    public int duration = -1;
    /// <summary>
    /// PipSS, or PipSSPlus / PipSSMinus for a state that is good or bad for the pip.
    /// </summary>
    public EffectType effectType = EffectType.PipSS;

    public override EffectType EffectType => effectType;

    protected override bool CanAffect(Pipo target)
    {
        return target != null && cssDef != null;
    }

    protected override IEnumerator PerformOn(Pipo target)
    {
        target.AddSpecialState(cssDef, duration);
        yield return null;
    }

    protected override void RevertOn(Pipo target)
    {
        target.RemoveSpecialState(cssDef);
    }
}
