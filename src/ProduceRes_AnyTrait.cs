/*
 * A parameterizable trait that, when its condition holds for the owner pip, adds the target
 * resource type through the resources handler's cheat path. The amount equals the trait level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cat.Localization;


internal class ProduceRes_AnyTrait : ParameterizableTraitDefinition
{
    public override string EffectName => "Any_Produces";


    public override Sprite Sprite2(int[] pars)
    {
        // The null-conditional returns null when the array is too short to hold a target.
        return TargetDefRef(pars)?.GED.SpecificIcon;
    }

    public override bool ShouldExecuteActions => true;
    public override IEnumerator ExecuteActions(Pipo ownerPip,
                                               ParameterizedTrait ptr)
    {
        if(!FulfillsCondition(ptr, ownerPip))
        { 
            yield break;
        }

        ResourceType rt = TargetDefRef(ptr.parameters).GED as ResourceType;
        // The level comes from parameter 0 and defaults to 1 when the array is empty.
        Game.I.resourcesHandler.AddCheatResource(
            new Resource(rt, Level(ptr.parameters)));
    }
}
