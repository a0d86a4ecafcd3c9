/*
 * Leaves any building and runs toward targetTransform until within tolerance; neither talk nor
 * other moves interrupt it.
 */
using System.Collections;
using UnityEngine;

public class TravelTowardsTransformMovement : MovementBehaviour
{
    public Transform targetTransform;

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
        yield return In_TravelTowardsTransformCO(targetTransform, tolerance);

    }
}
