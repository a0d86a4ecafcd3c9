/*
 * Keeps a creature wandering within one terrain tile. It uses homeTerrain when set, otherwise the
 * terrain under the creature. On an outer terrain it wanders around its starting position,
 * otherwise around the terrain's transform. Each round it idles for idleDuration when the roll is
 * at most idleChance. Otherwise flying creatures stay in walk animation for idleDuration without
 * moving, and others head for a random point in a box scaled by maxWanderInTile.
 */
using System.Collections;
using UnityEngine;


public class WanderInsideTile : WanderMovement
{

    protected override IEnumerator IN_PlayCO()
    {

        creature.ExitBuilding();


        // With maxWanderInTile 2 the box is 1.7 by 1.25, and the target offset is (roll - 0.5)
        // times each size.
        float wanderSizeX = 0.85f * creature.definition.maxWanderInTile;
        float wanderSizeY = 0.625f * creature.definition.maxWanderInTile;

        Vector3 wanderAroundWorldPos = Vector3.zero;
        Vector3 worldPos = creature.transform.position;
        Vector3 villagePos = ToVillagePos(worldPos);

        ITerrainSelectable terrain = Game.I.mapController.GetTerrainSelectable(villagePos);

        if (creature.homeTerrain != null)
        {
            terrain = creature.homeTerrain;
        }

        bool isInner;
        // Outer terrain is never cast to MapTerrain; the creature's starting position is the
        // centre instead.
        if (terrain is MapOuterTerrain)
        {
            wanderAroundWorldPos = worldPos;
            isInner = false;
        }
        else
        {
            wanderAroundWorldPos = (terrain as MapTerrain).transform.position;
            isInner = true;
        }

        while (true)
        {

            if (creature.CannotWalk())
            {
                yield return null;
                continue;
            }
            float idleChance = creature.definition.idleChance;

            // Because the test is <=, an idleChance of 0 idles only on a roll of exactly 0.
            if (CRandom.I.FloatCosmetic() <= idleChance) // Wait IDLE if not greater than idleChance
            {
                creature.SetAnimation(AnimChoice.Idle);
                creature.TriggerVoiceSFX();
                yield return new WaitForSeconds(creature.definition.idleDuration);
            }
            else
            { // Move around
                if (creature.definition.flying)
                {
                    creature.SetAnimation(AnimChoice.Walk);
                    yield return new WaitForSeconds(creature.definition.idleDuration);
                }
                else
                {

                    if (isInner)
                    {
                        creature.SetAnimation(AnimChoice.Walk);
                        // The centre is re-read each round from the terrain's current transform
                        // position.
                        wanderAroundWorldPos = (terrain as MapTerrain).transform.position;
                        Vector3 ciblePos = wanderAroundWorldPos + new Vector3((CRandom.I.FloatCosmetic() * 1 - .5f) * wanderSizeX, (CRandom.I.FloatCosmetic() * 1 - .5f) * wanderSizeY);
                        yield return IN_FinalGoTowardsPointCO(ciblePos);
                    }
                    else
                    {

                        creature.SetAnimation(AnimChoice.Walk);
                        Vector3 ciblePos = wanderAroundWorldPos + new Vector3((CRandom.I.FloatCosmetic() * 1 - .5f) * wanderSizeX, (CRandom.I.FloatCosmetic() * 1 - .5f) * wanderSizeY);
                        yield return IN_FinalGoTowardsPointCO(ciblePos);
                    }
                   
                }
            }
            // An extra frame passes between rounds.
            yield return null;
        }
    }
}
