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

    public ScaleDefinition ScaleDef => scaleChanges.Count > 0 ? scaleChanges[0].scale : null;

    public ResourceType AffectedScaleGem
    {
        get
        {
            if (scaleChanges.Count == 0 || scaleChanges[0].scale == null) return null;
            return scaleChanges[0].scale.GetGem(scaleChanges[0].lucky);
        }
    }

    public override int GetEffectValueUI(bool showResult)
    {
        return scaleChanges.Count > 0 ? scaleChanges[0].value : 0;
    }

    protected override IEnumerator PerformOn(GameElement target)
    {
        for (int i = 0; i < scaleChanges.Count; i++)
        {
            ScaleChange change = scaleChanges[i];
            if (change.scale != null)
                Game.I.scalesHandler.ApplyScaleChange(change, 1, target.transform);
        }
        yield return null;
    }
}
