/*
 * Elder wandering loop that keeps the WanderMovement defaults. At night it idles on a roll below
 * 0.15, otherwise walks in a random walkable direction. By day it travels to a random building in
 * WIP state and yells facing left. When no building is in that state, it idles or walks as at
 * night. Frames where the creature cannot walk are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class WanderElderMovement : WanderMovement
{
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
            if (Game.I.IsPassNightTime()) // Wander like a child if night is here.
            {
                creature.SetAnimation(AnimChoice.Walk);
                if (CRandom.I.FloatCosmetic() < 0.15f) // Idle
                {
                    yield return In_WaitCO(1);
                }
                else
                { // Walk
                    yield return IN_GoToRandomWalkableDirectionCO();
                }
            }
            else // Elder behaviour (go to WIP buildings and yell)
            {
                // The list is rebuilt each round, so buildings entering or leaving WIP are seen.
                List<Building> wips = new List<Building>(Game.I.buildingsHandler.AllBuildings().Where(x => x.IsState(BuildingState.WIP)));
                if (wips.Count > 0)
                {
                    creature.SetAnimation(AnimChoice.Walk);
                    Building b = RandomUtilities.ChooseOne(wips);
                    // The extra 1 is the offset added at the WIP support, in pixels.
                    yield return StartCoroutine(IN_TravelToWipOfBuildingCO(b, 1)); // Travel to WIP building support (+ 1 pixel)
                    creature.SetAnimation(AnimChoice.Yell);
                    creature.LookLeft();
                    yield return In_WaitCO(1);
                }
                else if (CRandom.I.FloatCosmetic() < 0.15f) // Idle
                {
                    creature.SetAnimation(AnimChoice.Walk);
                    yield return In_WaitCO(1);
                }
                else // Walk
                {
                    creature.SetAnimation(AnimChoice.Walk);
                    yield return IN_GoToRandomWalkableDirectionCO();
                }
            }
        }

    }
}
