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

    public void AddScale(ScaleDefinition scale, int value, bool lucky)
    {
        scaleChanges.Add(new ScaleChange { scale = scale, value = value, lucky = lucky });
    }

    public ScaleDefinition ScaleDef => scaleChanges.FirstScale();

    public ResourceType AffectedScaleGem => scaleChanges.FirstGem();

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
