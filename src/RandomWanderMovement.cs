/*
 * Leaves any building, then makes one walk in a random walkable direction at walk speed; talk may
 * interrupt it, but another move may not.
 */
using System.Collections;
using UnityEngine;


public class RandomWanderMovement : MovementBehaviour
{

    public override void LoadDefaults()
    {
        canInterruptTalk = true;
        canInterruptMove = false;
        speedChoice = PipSpeedChoice.Walk;
        animChoice = AnimChoice.Walk;
    }


    protected override IEnumerator IN_PlayCO()
    {
        creature.ExitBuilding();
        yield return IN_GoToRandomWalkableDirectionCO();
    }
}
