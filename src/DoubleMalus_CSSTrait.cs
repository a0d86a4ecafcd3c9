/*
 * A creature special-state trait identified only by its effect name. Both hooks leave the state
 * definition unchanged and ignore the dynamic parameter.
 */
using UnityEngine;
using Cat.Localization;


internal class DoubleMalus_CSSTrait : CSSTraitDefinition
{
    public override string EffectName{get{return "css_DoubleMalus";}}

    public override void AddDynamicTo(CreatureSpecialStateDefinition def,
                                      int dynParam0)
    {}

    public override void RemoveDynamicFrom(CreatureSpecialStateDefinition def,
                                           int dynParam0)    
    {}
}
