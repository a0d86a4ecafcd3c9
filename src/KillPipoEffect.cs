using System.Collections;

/// <summary>
/// The pips hit die.
/// </summary>
public class KillPipoEffect : PipoEventEffect
{
    public override EffectType EffectType => EffectType.PipDeath;

    protected override IEnumerator PerformOn(Pipo target)
    {
        target.Kill();
        yield return null;
    }
}
