/*
 * A creature trait granting immunity to any event whose logic prefab applies the targeted creature
 * special state. The same test is reported as repelling that event. The trait is flagged as
 * attracting or repelling and carries a configurable probability bonus.
 */
using UnityEngine;
using Cat.Localization;


internal class SSImmune_CreatureTrait : CreatureTrait
{
    public int probabilityBonus = 1;

    public override string EffectName { get { return "Cr_SSImmune"; } }
    public override int ProbabilityBonus { get { return probabilityBonus; } }

    public bool blocksAll;
    public Alignment blocksAlignment;

    public override bool IsAttractingOrRepelling { get { return true; } }

    public override bool RepelsEvent(EventDefinition ev, int[] pars)
        => ImmuneToEvent(ev, pars);

    public override bool ImmuneToEvent(EventDefinition ev,
                                       int[] parameters)
    {                                    
        SpecialStateCreatureEffect ssce = ev.EventLogicPrefab.
                                                GetComponent
                                                <SpecialStateCreatureEffect>();

        // Events whose prefab has no SpecialStateCreatureEffect never trigger immunity.
        if(ssce == null)
        {
            return false;
        }
        // Compares the event's state definition by reference with the target taken from parameters
        // 1 and 2.
        return ssce.cssDefinition == TargetDefRef(parameters).GED;
    }
}
