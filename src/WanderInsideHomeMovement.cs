/*
 * Loops forever, making a creature mill about its home. Homeless creatures walk in random walkable
 * directions. Others idle for one second with a voice sound when the roll exceeds 0.4, or walk to
 * a random point in a box centred on homeBuilding.
 */
using System.Collections;
using UnityEngine;



public class WanderInsideHomeMovement : WanderMovement
{

    protected override IEnumerator IN_PlayCO()
    {

        creature.ExitBuilding();


        // This box is centred on the home. A roll of 0.9 on x gives an offset of 0.4 * 0.371875 =
        // 0.14875.
        float wander_size_x = 0.371875f;
        float wander_size_y = 0.2734375f;

        while (true)
        {
            if (creature.CannotWalk())
            {
                yield return null;
                continue;
            }

            if (creature.IsHomeless())
            {
                // Same as road for homeless guys
                creature.SetAnimation(AnimChoice.Walk);
                yield return IN_GoToRandomWalkableDirectionCO();
                continue;
            }

            if (CRandom.I.FloatCosmetic() > 0.4f) // Wait IDLE if greater than 0.4
            {
                creature.SetAnimation(AnimChoice.Idle);
                creature.TriggerVoiceSFX();
                yield return new WaitForSeconds(1);
            }
            else
            { // Move around
                creature.SetAnimation(AnimChoice.Walk);

                Vector3 wanderAroundWorldPos = creature.homeBuilding.transform.position + new Vector3(
                                                   (CRandom.I.FloatCosmetic() * 1 - .5f) * wander_size_x,
                                                   (CRandom.I.FloatCosmetic() * 1 - .5f) * wander_size_y);

                yield return IN_FinalGoTowardsPointCO(wanderAroundWorldPos);
            }
            // An extra frame passes between rounds.
            yield return null;
        }
    }
}
