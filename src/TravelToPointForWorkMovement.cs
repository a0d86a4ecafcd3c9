/*
 * Moves a worker to pos and then hands it over to its work course. creature is cast to Worker. A
 * worker whose action is Use and who already stands on the building's terrain skips the trip and
 * waits half a second; any other worker travels to pos and turns idle. If AppendWorkMove returns
 * non-null for a fresh list, the current move is interrupted and that list is performed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class TravelToPointForWorkMovement : MovementBehaviour
{
    public Building building;
    public Vector3 pos;
    public bool ignoreWalkability;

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
        Worker worker = creature as Worker;
        worker.ForceReachingTarget();
        creature.TestSpeakShortRandom();
        // Travel is skipped only when both conditions hold: the worker is on the building's
        // terrain and its action is Use.
        bool checkpoint = creature.CurrentTerrainBelow == building.terrain;
        if (worker.workAction != WorkAction.Use)
        {
            checkpoint = false;
        }
        if (!checkpoint)
        {
            yield return In_TravelToWorldPointCO(pos, ignoreWalkability);
            creature.SetAnimation(AnimChoice.Idle);
            creature.LookTowards(worker.transform.position);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }
        List<MovementBehaviour> courses = new List<MovementBehaviour>();
        if (worker.AppendWorkMove(courses) != null)
        {
            creature.InterruptCurrentMove();
            worker.PerformCourse(courses);
        }
    }
}
