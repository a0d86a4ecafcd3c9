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

    List<ScaleChange> IRiseScaleEffect.ScaleChanges => scaleChanges;

    public override int GetEffectValueUI(bool showResult)
    {
        return scaleChanges.FirstValue();
    }

    protected override IEnumerator PerformVoid()
    {
        scaleChanges.ApplyAll(transform);
        yield return null;
    }
}
