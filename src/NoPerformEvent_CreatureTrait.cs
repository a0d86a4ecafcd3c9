/*
 * A creature trait whose second icon is the icon of the event trait referenced by its target
 * parameters.
 */
using UnityEngine;
using Cat.Localization;


internal class NoPerformEvent_CreatureTrait : CreatureTrait
{
    public override string EffectName => "Cr_NoPerformEvent";

    public override Sprite Sprite2(int[] pars)
    {
        EventTrait et = TargetDefRef(pars).As<EventTrait>();
        return et.SpecificIcon;
    }
}
