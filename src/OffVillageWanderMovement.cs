/*
 * Walks a creature out of any building toward a random unreachable tile at walk speed; talk may
 * interrupt it, but another move may not.
 */
using System.Collections;
using UnityEngine;

public class OffVillageWanderMovement : MovementBehaviour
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
        yield return IN_GoToRandomUnreachableTile();
    }
}
