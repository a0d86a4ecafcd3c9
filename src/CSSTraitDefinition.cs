using UnityEngine;

/// <summary>
/// Base of the traits of creature special states: each sets (and resets) a property of the
/// special state definition it is given to.
/// </summary>
public class CSSTraitDefinition : TraitDefinition
{
    public override TraitType TraitType => TraitType.CSS_Trait;

    public virtual void AddDynamicTo(CreatureSpecialStateDefinition def, int dynParam0)
    {
    }

    public virtual void RemoveDynamicFrom(CreatureSpecialStateDefinition def, int dynParam0)
    {
    }

    public override void AddDynamicTo(GameElementDefinition ged, int dynParam0)
    {
        CreatureSpecialStateDefinition def = ged as CreatureSpecialStateDefinition;
        if (def != null) AddDynamicTo(def, dynParam0);
    }
}
