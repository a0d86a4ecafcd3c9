using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Changes scales for each target hit (each pip, creature or building), from where the target
/// stands.
/// </summary>
public class RaiseScaleGameElementEventEffect : GameElementEventEffect, IRiseScaleEffect
{
    public List<ScaleChange> scaleChanges = new List<ScaleChange>();

    public override EffectType EffectType => EffectType.ScaleChange;
    public override bool IsScaleEffect => true;

    List<ScaleChange> IRiseScaleEffect.ScaleChanges => scaleChanges;

    public override int GetEffectValueUI(bool showResult)
    {
        return scaleChanges.FirstValue();
    }

    protected override IEnumerator PerformOn(GameElement target)
    {
        scaleChanges.ApplyAll(target.transform);
        yield return null;
    }
}
