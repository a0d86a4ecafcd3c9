/*
 * Unpauses the event creatures and sends them toward one transform: forcedTarget if set, otherwise
 * the creature or target at targetIndex. A building is approached by traveling in front of it with
 * one slot index per creature; anything else is traveled toward as a transform at a chosen speed.
 */
using UnityEngine;
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MoveToTargetMiniAnimation : AbstractMiniAnimation
{
    public bool waitForEnd = true;
	public int targetIndex;
	public PipSpeedChoice forcedSpeed;
	public Transform forcedTarget;
	public bool targetCreature;


	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		foreach (var creature in creatures)
		{
            creature.ClearPauseLogic();
		}

		Transform relTarget = null;

		if (forcedTarget != null)
		{
			relTarget = forcedTarget;
		}
		else
		{
			// targetCreature picks from data.allCreatures instead of targets, with the same index.
			relTarget = targetCreature
				? data.allCreatures[targetIndex].transform
				: targets[targetIndex].transform;
		}


		if (relTarget.GetComponent<Building>())
		{
			for (int i = 0; i < creatures.Count; i++)
			{
				creatures[i].Do_TravelInFrontOfBuilding(relTarget.GetComponent<Building>(), i);
			}
		}
		else
		{
            for (int i = 0; i < creatures.Count; i++)
            {
				// A negative forcedSpeed falls back to ATTACK speed.
				creatures[i].Do_TravelTowardsTransform(relTarget, forcedSpeed >= 0 ? forcedSpeed : PipSpeedChoice.ATTACK);
			}
		}

        if (waitForEnd)
        {
			yield return CreaturesHandler.AnyCreatureIsStillMovingCO(creatures);
		}
	}
}
