/*
 * A creature trait with no behaviour beyond its effect name.
 */
using UnityEngine;
using Cat.Localization;


public class MiddleCanWork_CreatureTrait : CreatureTrait
{
    public override string EffectName => "middlecanwork";
}
