/*
 * Walks toward another creature chosen through cFilters, following its transform until within
 * tolerancePx. PrepareTargets reports whether any candidate other than the creature itself exists.
 * Unless only checking, it stores one random candidate as the sole entry of targetCreatures, which
 * IN_PlayCO also gives to creature.targetAnimCreatures.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TravelToCreatureMovement : MovementBehaviour
{
    [Header("Custom Params")]
    public int tolerancePx;
    public CreatureSelectionFilters cFilters;
    private List<Creature> targetCreatures = null;

    public override void LoadDefaults()
    {
        canInterruptTalk = false;
        canInterruptMove = false;
        animChoice = AnimChoice.Walk;
        speedChoice = PipSpeedChoice.Walk;
    }

    protected override bool PrepareTargets(Creature c, bool checkOnly)
    {
        // The moving creature is excluded from its own targets.
        List<Creature> found = cFilters.GetFromAll().LWhere(cc => cc != c);
        if (!checkOnly)
        {
            // The filter is evaluated again here, separately from found.
            targetCreatures = new List<Creature> { 
                cFilters.GetFromAll().LWhere(cc => cc != c).ChooseOne()
            };
        }

        return (found.Count > 0);
    }

    protected override bool Internal_IsSelectableFor(Creature c)
    {
        // This is true only after a non-check PrepareTargets has filled the list.
        return (targetCreatures != null);
    }

    protected override IEnumerator IN_PlayCO()
    {
        creature.targetAnimCreatures = targetCreatures;
        creature.ExitBuilding();
        yield return In_TravelFollowTransformCO(targetCreatures[0].transform, false, ViewGrid.PixelToWorld(tolerancePx));
    }
}
