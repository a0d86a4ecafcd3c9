/*
 * A creature trait that boosts one creature special state. SSModifier returns the dynamic value
 * unchanged for CSSDef and 0 for any other state, so a value of 3 yields 3 only for CSSDef.
 */
using UnityEngine;
using Cat.Localization;


internal class SSIncreased_CreatureTrait : CreatureTrait
{
    public CreatureSpecialStateDefinition CSSDef;

    public override string EffectName { get { return "Cr_SSIncreased"; } }


    protected override string TargetName(int[] pars)
        => CSSDef.GetPrettyName(false);

    public override int SSModifier(CreatureSpecialStateDefinition ssDef,
                                   int dynValue)
    {
        if(ssDef != CSSDef)
        {
            return 0;
        }

        return dynValue;
    }
}
