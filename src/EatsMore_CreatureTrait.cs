/*
 * A creature trait with no behaviour beyond its effect name.
 */
using UnityEngine;
using Cat.Localization;


internal class EatsMore_CreatureTrait : CreatureTrait
{
    public override string EffectName => "eatsmore";
}
