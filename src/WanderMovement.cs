/*
 * Default wandering loop that waits a frame while the creature cannot walk. Otherwise it idles for
 * one wait when canPause is set and the roll exceeds 0.25, else it walks in a random walkable
 * direction. Talk and other moves may both interrupt it, and the subclasses above inherit these
 * defaults.
 */
using System.Collections;
using UnityEngine;


public class WanderMovement : MovementBehaviour
{
    /// <summary>
    /// With this false, every round is a walk.
    /// </summary>
    public bool canPause = true;

    public override void LoadDefaults()
    {
        canInterruptTalk = true;
        canInterruptMove = true;
        animChoice = AnimChoice.Walk;
        speedChoice = PipSpeedChoice.Walk;
    }

    protected override IEnumerator IN_PlayCO()
    {
        creature.ExitBuilding();
        while (true)
        {
            if (creature.CannotWalk())
            {
                yield return null;
                continue;
            }
            if (canPause && CRandom.I.FloatCosmetic() > 0.25f) // 75% chance to wait
            {
                creature.SetAnimation(AnimChoice.Idle);
                yield return In_WaitCO(1);
            }
            else
            {
                // Walk randomly
                creature.SetAnimation(AnimChoice.Walk);
                yield return IN_GoToRandomWalkableDirectionCO();

            }

        }
    }
}
