/*
 * Sends a creature to a free slot near worldPoint, laid out by waypointSlotPosition as side rows,
 * a front-facing pair, a ring or a line, and then has it face a side. Creatures moving as a group
 * share sharedChosenSlots, so each claims a different slot index. The loop starts at slotIndex,
 * skips claimed indices, builds a position and accepts it when it is pickable or when the checks
 * are switched off. Otherwise it tries the next index. After 251 rejected slots it restarts from
 * slotIndex with ignorePosPicking set, which accepts the next position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class TravelAroundPointMovement : MovementBehaviour
{
    /// <summary>
    /// The slots are laid out around this point, and the final facing compares the chosen slot's x
    /// with it.
    /// </summary>
    public Vector3 worldPoint;

    public bool ignoreWalkability;

    /// <summary>
    /// This is the first slot tried and also the slot the search restarts from.
    /// </summary>
    public int slotIndex;

    /// <summary>
    /// The group size sets the ring spacing, capped at 8, and centres the Line layout.
    /// </summary>
    public int nTogether = 1;

    public WaypointSlotPosition waypointSlotPosition;

    /// <summary>
    /// Slot indices already claimed by the group. When it is null, nothing is skipped or recorded.
    /// </summary>
    public HashSet<int> sharedChosenSlots;

    /// <summary>
    /// When positive, this pixel count replaces the 0.25 row and line spacing.
    /// </summary>
    public int overridenSpan;

    public bool ignorePosPicking;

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

        float radius = MovementHelper.PipsAroundRadius;
        float stdCircle2DAngleDelta = 30f;
        if (nTogether > 1)
        {
            // With nTogether 4 the ring step is 90 degrees; with 10 it is capped to 45.
            stdCircle2DAngleDelta = 360f / Mathf.Min(nTogether, 8);
        }
        float stdLine2DPipDelta = 0.25f;

        if (overridenSpan > 0)
        {
            stdLine2DPipDelta = ViewGrid.PIXEL_SIZE * overridenSpan;
        }

        Vector3 posFound = Vector3.zero;

        DebugUtils.DrawX(worldPoint, Color.cyan, 1);

        int currentSlot = slotIndex;
        int safety = 500;
        while (true) // loop until finding a slot
        {
            if (sharedChosenSlots != null && sharedChosenSlots.Contains(currentSlot))
            {
                currentSlot++;
                continue;
            }

            int rows = 3;
            int column = currentSlot % rows;
            int line = currentSlot / rows;
            bool forceReRoll = false;

            if (safety < 250)
            {
                Cat.Debug.LogWarning("Could not find pickable position. Restart with unpickable instead");
                currentSlot = slotIndex;
                // This sets the field itself, so every later slot is accepted without a
                // pickability check.
                ignorePosPicking = true;
            }
            switch (waypointSlotPosition)
            {
                case WaypointSlotPosition.Center:
                    posFound = worldPoint;
                    break;
                case WaypointSlotPosition.LeftRows:
                    posFound = worldPoint + Vector3.left * (radius + stdLine2DPipDelta * line) + Vector3.down * (stdLine2DPipDelta * column);
                    break;
                case WaypointSlotPosition.RightRows:
                    posFound = worldPoint + Vector3.right * (radius + stdLine2DPipDelta * line) + Vector3.down * (stdLine2DPipDelta * column);
                    break;
                case WaypointSlotPosition.FrontFacing_TwoPips:
                    if (sharedChosenSlots.Count == 0)
                    {
                        //face left first
                        //take the next available py/2 to left.
                        column = currentSlot / 2 % rows;
                        line = currentSlot / 2 / rows;
                        Vector3 leftPos = worldPoint + -1f * Vector3.right * (radius + stdLine2DPipDelta * line) + Vector3.down * (stdLine2DPipDelta * column);
                        posFound = worldPoint + 1f * Vector3.right * (radius + stdLine2DPipDelta * line) + Vector3.down * (stdLine2DPipDelta * column);
                        if (!MovementHelper.IsPickableWorldPos(leftPos))
                        {
                            forceReRoll = true;
                        }
                    }
                    else
                    {
                        int firstUsed = sharedChosenSlots.First();
                        currentSlot = firstUsed + 1;
                        column = firstUsed / 2 % rows;
                        line = firstUsed / 2 / rows;
                        posFound = worldPoint + -1f * Vector3.right * (radius + stdLine2DPipDelta * line) + Vector3.down * (stdLine2DPipDelta * column);
                    }

                    break;
                case WaypointSlotPosition.FrontFacing:
                    //take the next available py/2 to left, then right
                    column = currentSlot / 2 % rows;
                    line = currentSlot / 2 / rows;
                    int leftright = currentSlot % 2 == 0 ? 1 : -1;
                    posFound = worldPoint + leftright * Vector3.right * (radius + stdLine2DPipDelta * line) + Vector3.down * (stdLine2DPipDelta * column);
                    break;
                case WaypointSlotPosition.Circle:
                    // GetPosOnCircle jitters the radius and moves indices past a full turn onto
                    // wider rings.
                    posFound = worldPoint + MovementHelper.GetPosOnCircle(currentSlot, radius, 0, stdCircle2DAngleDelta);
                    break;
                case WaypointSlotPosition.CircleAroundFirst:
                    if (currentSlot == 0)
                    {
                        posFound = worldPoint;
                    }
                    else
                    {
                        // Slot 0 sits on the point itself, so the ring indices shift down by one.
                        posFound = worldPoint + MovementHelper.GetPosOnCircle(currentSlot - 1, radius, 0, stdCircle2DAngleDelta);
                    }
                    break;
                case WaypointSlotPosition.Line:
                    // This centres the group on the point. With nTogether 3, slots 0 to 2 get
                    // offsets -1, 0 and 1 times the spacing.
                    float half = -(nTogether - 1) / 2f + currentSlot;
                    posFound = worldPoint + Vector3.right * half * stdLine2DPipDelta;
                    break;
            }


            // && binds tighter than ||, so forceReRoll only rejects a slot when both ignore flags
            // are false.
            if (ignoreWalkability == true || ignorePosPicking==true || MovementHelper.IsPickableWorldPos(posFound) && !forceReRoll)
            {
                if (sharedChosenSlots != null)
                {
                    // Claiming the slot makes later group members skip it.
                    sharedChosenSlots.Add(currentSlot);
                }
                break;
            }

            currentSlot++;

            safety--;
            if (safety <= 0)
            {
                Cat.Debug.LogError("Could not find a slot position. Just pick the worldPoint instead, even if not available");
                posFound = worldPoint;
                if (sharedChosenSlots != null)
                {
                    sharedChosenSlots.Add(0);
                }
                break;
            }
        }
        DebugUtils.DrawPlus(posFound, Color.black, 1);

        // faceRight is true only when the slot lies strictly right of worldPoint; a slot exactly
        // on it gives false.
        bool faceRight = posFound.x > worldPoint.x;
        yield return In_TravelToPointThenFace(posFound, faceRight, ignoreWalkability);
    }

}
