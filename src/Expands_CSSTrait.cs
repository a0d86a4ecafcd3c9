/*
 * A creature special-state trait that makes a state spread. Applying it enables expandsToOthers
 * with a chance of 1, and removing it disables spreading and zeroes the chance.
 */
using UnityEngine;
using Cat.Localization;

internal class Expands_CSSTrait : CSSTraitDefinition
{
    public override string EffectName{get{return "css_Expands";}}

    public override void AddDynamicTo(CreatureSpecialStateDefinition def,
                                      int dynParam0)
    {
        def.expandsToOthers = true;
        // The chance is forced to 1, overwriting whatever the definition held before.
        def.expansionChance = 1;
    }

    public override void RemoveDynamicFrom(CreatureSpecialStateDefinition def,
                                           int dynParam0)
    {
        def.expandsToOthers = false;
        def.expansionChance = 0;
    }
}
