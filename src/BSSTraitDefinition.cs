using UnityEngine;

/// <summary>
/// Base of the traits of building special states: each sets (and resets) a property of the
/// special state definition it is given to.
/// </summary>
public class BSSTraitDefinition : TraitDefinition
{
    public override TraitType TraitType => TraitType.BSS_Trait;

    public virtual void AddDynamicTo(BuildingSpecialStateDefinition def, int dynPar0)
    {
    }

    public virtual void RemoveDynamicFrom(BuildingSpecialStateDefinition def, int dynPar0)
    {
    }

    public override void AddDynamicTo(GameElementDefinition ged, int dynParam0)
    {
        BuildingSpecialStateDefinition def = ged as BuildingSpecialStateDefinition;
        if (def != null) AddDynamicTo(def, dynParam0);
    }
}
