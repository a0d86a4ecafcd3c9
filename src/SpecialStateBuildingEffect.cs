using System.Collections;

/// <summary>
/// Gives a special state (fire, flood...) to the buildings hit.
/// </summary>
public class SpecialStateBuildingEffect : BuildingEventEffect
{
    public BuildingSpecialStateDefinition bssDef;

    public override EffectType EffectType => EffectType.BuildingSS;

    protected override bool CanAffect(Building target)
    {
        return target != null && bssDef != null;
    }

    protected override IEnumerator PerformOn(Building target)
    {
        target.AddSpecialState(bssDef);
        yield return null;
    }
}
