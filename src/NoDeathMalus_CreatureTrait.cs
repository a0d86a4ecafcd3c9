/*
 * A creature trait with no behaviour beyond its effect name.
 */
using UnityEngine;
using Cat.Localization;


internal class NoDeathMalus_CreatureTrait : CreatureTrait
{
    public override string EffectName => "nodeathmalus";
}
