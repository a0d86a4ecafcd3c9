/*
 * A creature trait that prevents curing the special state named by its target parameters; all
 * other states stay curable.
 */
using UnityEngine;
using Cat.Localization;


internal class SSIncurable_CreatureTrait : CreatureTrait
{
    public override string EffectName { get { return "Cr_SSIncurable"; } }

    public override bool CannotBeCuredFromSS(CreatureSpecialStateDefinition ssDef,
                                             int[] parameters)
    {
        return ssDef == TargetDefRef(parameters).GED;
    }
}
