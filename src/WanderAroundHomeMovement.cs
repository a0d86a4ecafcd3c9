/*
 * Loops forever. While the creature cannot walk or has no homeBuilding, it waits a frame.
 * Otherwise each round it idles for one second when the roll exceeds 0.4, or walks to a random
 * reachable tile near its home.
 */
using System.Collections;
using UnityEngine;


public class WanderAroundHomeMovement : MovementBehaviour
{

    public override void LoadDefaults()
    {
        canInterruptTalk = true;
        canInterruptMove = false;
        animChoice = AnimChoice.Walk;
        speedChoice = PipSpeedChoice.Walk;
    }


    protected override IEnumerator IN_PlayCO()
    {
        while (true)
        {
            if (creature.CannotWalk())
            {
                yield return null;
                continue;
            }
            // ExitBuilding runs on every round, not just once.
            creature.ExitBuilding();
            if (creature.homeBuilding == null)
            {
                yield return null;
            }
            else if (CRandom.I.FloatCosmetic() > 0.4f) // Wait IDLE if greater than 0.4
            {
                creature.SetAnimation(AnimChoice.Idle);
                yield return new WaitForSeconds(1);
            }
            else
            { // Move around
                Vector3 pos = creature.tr.position;
                // If HasHome is false, the creature's own position is used as the centre instead.
                if (creature.HasHome())
                {
                    pos = creature.homeBuilding.tr.position;
                }
                creature.SetAnimation(AnimChoice.Walk);
                // The tile search takes village coordinates.
                yield return IN_GoToRandomReachableTileCloseTo(MovementBehaviour.ToVillagePos(pos));
            }
        }
    }
}
