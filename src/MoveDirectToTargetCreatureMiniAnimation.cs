/*
 * Unpauses every event creature and sends it straight toward one target's position, stopping
 * within the tolerance, then can wait on the moving check. An index past the end of targets ends
 * the step at once.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MoveDirectToTargetCreatureMiniAnimation : AbstractMiniAnimation
{
    public bool waitForEnd = true;
	public int targetIndex;
    public float tolerance;

    protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
        if (targetIndex >= targets.Count)
		{
            yield break;
		}

		foreach (var creature in creatures)
		{
            creature.ClearPauseLogic();
		}

        var targetCreature = targets[targetIndex];

		for (int i = 0; i < creatures.Count; i++)
		{
            // The position is read once per order, so a target that moves later is not followed.
            UnityEngine.Vector3 targetpos = targetCreature.transform.position;
            creatures[i].Do_TravelToPoint(targetpos, false, 0, tolerance);
		}

        if (waitForEnd)
        {
			yield return CreaturesHandler.AnyCreatureIsStillMovingCO(creatures);
		}
	}
}
