/*
 * A building special-state trait that turns expandsToNeighs on in the state definition when
 * applied and off when removed. It ignores the dynamic parameter.
 */
using UnityEngine;
using Cat.Localization;


internal class Expands_BSSTrait : BSSTraitDefinition
{
    public override string EffectName { get { return "bss_Expands"; } }


    public override void AddDynamicTo(BuildingSpecialStateDefinition def,
                                      int dynPar0)
    {
        def.expandsToNeighs = true;
    }


    public override void RemoveDynamicFrom(BuildingSpecialStateDefinition def,
                                           int dynParam0)
    {
        def.expandsToNeighs = false;
    }
}
