/*
 * Leaves any building, runs to worldPos within tolerance, optionally ignoring walkability, then
 * waits waitAtEndTime seconds if that is positive; neither talk nor other moves interrupt it.
 */
using System.Collections;
using UnityEngine;


public class TravelToPointMovement : MovementBehaviour
{
    public Vector3 worldPos;

    public bool ignoreWalkability;

    public float waitAtEndTime;

    public float tolerance;


    public override void LoadDefaults()
    {
        canInterruptTalk = false;
        canInterruptMove = false;
        animChoice = AnimChoice.Walk;
        speedChoice = PipSpeedChoice.Run;
    }

    protected override IEnumerator IN_PlayCO()
    {
        creature.ExitBuilding();
        yield return In_TravelToWorldPointCO(worldPos, ignoreWalkability, tolerance);

        if (waitAtEndTime > 0)
        {
            yield return new WaitForSeconds(waitAtEndTime);
        }
    }
}
