using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Changes scales once for the whole event (a world change, a season), not per target.
/// </summary>
public class RaiseScaleVoidEventEffect : VoidEventEffect, IRiseScaleEffect
{
    public List<ScaleChange> scaleChanges = new List<ScaleChange>();

    /// <summary>
    /// Set for season events: their change is the season's flow of the scale.
    /// </summary>
    public bool Season;

    public override EffectType EffectType => EffectType.ScaleChange;
    public override bool IsScaleEffect => true;
    public override GameDefinitionType SelectionType => GameDefinitionType.ScaleDefinition;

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

    protected override IEnumerator PerformVoid()
    {
        for (int i = 0; i < scaleChanges.Count; i++)
        {
            ScaleChange change = scaleChanges[i];
            if (change.scale != null)
                Game.I.scalesHandler.ApplyScaleChange(change, 1, transform);
        }
        yield return null;
    }
}
