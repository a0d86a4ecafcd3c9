/*
 * A creature trait that adds the resource type named by its target parameters to the list of foods
 * the creature refuses.
 */
using System.Collections.Generic;
using UnityEngine;
using Cat.Localization;


internal class EatsNo_CreatureTrait : CreatureTrait
{
    public override string EffectName => "noeater";

    public override void UpdateEating(List<ResourceType> yesFood,
                                      List<ResourceType> noFood,
                                      int[] parameters)
    {
        // Parameters 1 and 2 give the type and id; with fewer than three slots, TargetDefRef
        // returns null.
        ResourceType rt = TargetDefRef(parameters).GED as ResourceType;        
        noFood.Add(rt);
    }
}
