using System.Collections;

/// <summary>
/// The pips hit leave the village (exiled, taken away).
/// </summary>
public class DisappearPipoEffect : PipoEventEffect
{
    public override EffectType EffectType => EffectType.PipExile;

    protected override IEnumerator PerformOn(Pipo target)
    {
        target.Disappear(false);
        yield return null;
    }
}
