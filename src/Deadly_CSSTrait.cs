/*
 * A creature special-state trait that sets willKillAtEnd on the state definition when applied and
 * clears it on removal. The dynamic parameter is ignored in both directions.
 */
using UnityEngine;
using Cat.Localization;


internal class Deadly_CSSTrait : CSSTraitDefinition
{
    public override string EffectName{get{return "css_Deadly";}}

    public override void AddDynamicTo(CreatureSpecialStateDefinition def,
                                      int dynParam0)
        => def.willKillAtEnd = true;  

    public override void RemoveDynamicFrom(CreatureSpecialStateDefinition def,
                                           int dynParam0)    
        => def.willKillAtEnd = false;
}
