/*
 * Clears the spot around the first target: walking pips within one unit of it that are not event
 * creatures are unpaused and sent to travel around random waypoints. Every living creature can
 * first be stopped from speaking and paused, and the step can then wait on the moving check for
 * the event creatures.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class FreeAreaMiniAnimation : AbstractMiniAnimation
{
    public bool waitForArrival = true;

    protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
    {
        // After this pause, the nearby pips selected below are the only ones whose pause is
        // cleared.
        if (FlowConfig.I.PauseEveryoneWhenEventStarts)
        {
                var everyone = Game.I.creaturesHandler.GetAllAliveCreatures();
                for (int i = 0; i < everyone.Count; i++)
                {
                    everyone[i].StopSpeaking();
                    everyone[i].PauseAllLogic();
                }
        }

        var target = targets[0];
        // Nearest waypoint to the target, used only to keep random destinations off the target's
        // own waypoint.
        var targetW = Game.I.walkableGrid.GetClosestWaypoint(target.transform.position);
        
        var allPips = Game.I.pipsHandler.GetAllPips();
        var otherPips = new System.Collections.Generic.List<Pipo>();
        foreach (var pip in allPips)
        {
            if(pip.CanWalk && !creatures.Contains(pip))
            {
                var delta = pip.transform.position - target.transform.position;
                // A squared length above 1 means farther than one unit; comparing squares avoids a
                // square root.
                if(delta.sqrMagnitude > 1)
                {
                    continue;
                }
                otherPips.Add(pip);
            }

        }
        // Pauses are cleared before travel orders go out, so the pips can act on them.
        foreach (var otherPip in otherPips)
        {
            otherPip.ClearPauseLogic();
        }
        foreach (var otherPip in otherPips)
        {
            Waypoint randomPoint = null;
            do
            {
                // Redrawn until it differs from the target's waypoint.
                randomPoint = Game.I.walkableGrid.GetRandomWalkableWaypoint(false);
            } while(randomPoint == targetW); //an edge case where random was basically targeting the target
            otherPip.Do_TravelAroundPoint(randomPoint.pos);
        }

        if (waitForArrival)
        {
            yield return CreaturesHandler.AnyCreatureIsStillMovingCO(creatures);
        }
	}
}
