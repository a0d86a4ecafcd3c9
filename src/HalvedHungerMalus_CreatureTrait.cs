/*
 * A creature trait with no behaviour beyond its effect name.
 */
using UnityEngine;
using Cat.Localization;


internal class HalvedHungerMalus_CreatureTrait : CreatureTrait
{
    public override string EffectName => "halvedhunger";
}
