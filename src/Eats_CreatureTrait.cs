/*
 * A creature trait that makes the target resource type an allowed food. Applying it flags every
 * pip to recompute its food before the base addition runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Cat.Localization;


internal class Eats_CreatureTrait : CreatureTrait
{
    public override string EffectName => "eater";
    /// <summary>
    /// This is the same lookup UpdateEating uses: parameters 1 and 2 identify the resource type.
    /// </summary>
    public ResourceType TargetFoodResType(int[] parameters)
        => TargetDefRef(parameters).GED as ResourceType;
    
    public override void AddDynamicTo(GameElementDefinition ged, int dynParam0)
    {
        // Every pip from the handler is flagged, not only the creatures that carry this trait.
        List<Pipo> ps = Game.I.pipsHandler.GetAllPips();
        for(int i=0; i<ps.Count; i++)
        {
            ps[i].MustRecomputeFood = true;
        }
        
        base.AddDynamicTo(ged, dynParam0);
    }

    public override void UpdateEating(List<ResourceType> yesFood, List<ResourceType> noFood,
                                      int[] parameters)
    {
        ResourceType rt = TargetDefRef(parameters).GED as ResourceType;
        yesFood.Add(rt);
    }
}
