using System.Collections;

/// <summary>
/// Cures the pips hit of a special state.
/// </summary>
public class CureCSSPipoEffect : PipoEventEffect
{
    public CreatureSpecialStateDefinition curedCSSDef;

    public override EffectType EffectType => EffectType.PipSSCure;

    protected override IEnumerator PerformOn(Pipo target)
    {
        if (curedCSSDef != null)
            target.RemoveSpecialState(curedCSSDef);
        yield return null;
    }
}
