/*
 * A creature trait that reduces one creature special state. SSModifier returns the negated dynamic
 * value for CSSDef and 0 for any other state, so a value of 3 yields -3.
 */
using UnityEngine;
using Cat.Localization;


internal class SSReduced_CreatureTrait : CreatureTrait
{
    public CreatureSpecialStateDefinition CSSDef;

    public override string EffectName { get { return "Cr_SSReduced"; } }

    protected override string TargetName(int[] pars)
        => CSSDef.GetPrettyName(false);

    public override int SSModifier(CreatureSpecialStateDefinition ssDef,
                                   int dynValue)
    {
        if(ssDef != CSSDef)
        {
            return 0;
        }

        return -dynValue;
    }
}
