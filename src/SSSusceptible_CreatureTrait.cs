/*
 * A creature trait flagged as attracting or repelling, with a configurable probability bonus and
 * no other behaviour.
 */
using UnityEngine;
using Cat.Localization;


internal class SSSusceptible_CreatureTrait : CreatureTrait
{
    public int probabilityBonus = 1;

    public override string EffectName { get { return "Cr_SSSusceptible"; } }
    public override int ProbabilityBonus { get { return probabilityBonus; } }

    public override bool IsAttractingOrRepelling { get { return true; } }
}
