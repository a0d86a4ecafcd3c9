/*
 * A creature special-state trait that sets cannotWork on the state definition when applied and
 * clears it on removal, ignoring the dynamic parameter.
 */
using UnityEngine;
using Cat.Localization;


internal class NoWork_CSSTrait : CSSTraitDefinition
{
    public override string EffectName{get{return "css_NoWork";}}

    public override void AddDynamicTo(CreatureSpecialStateDefinition def,
                                      int dynParam0)
        => def.cannotWork = true;

    public override void RemoveDynamicFrom(CreatureSpecialStateDefinition def,
                                           int dynParam0)    
        => def.cannotWork = false;
}
