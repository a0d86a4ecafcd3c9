/*
 * A creature special-state trait known only by its effect name. Its add and remove hooks leave the
 * state definition untouched, whatever dynamic parameter is passed.
 */
using UnityEngine;
using Cat.Localization;


internal class DeadlyOnArrival_CSSTrait : CSSTraitDefinition
{
    public override string EffectName{get{return "css_DeadlyOnArrival";}}

    public override void AddDynamicTo(CreatureSpecialStateDefinition def,
                                      int dynParam0)
    {}

    public override void RemoveDynamicFrom(CreatureSpecialStateDefinition def,
                                           int dynParam0)    
    {}
}
