/*
 * Appends this object's MovementBehaviour to each creature's course and starts it, waits frame by
 * frame while the first creature is still on its course, then pauses every creature. Only the
 * first creature is polled, so the others are paused when its course ends.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MovementCourseMiniAnimation : AbstractMiniAnimation
{
	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		var blueprint = GetComponent<MovementBehaviour>();
		for (int i = 0; i < creatures.Count; i++)
		{
			var creature = creatures[i];
			creature.ClearPauseLogic();
			creature.AddNewMovementFromBlueprintToExistingCourse(blueprint, blueprint.maxDuration);
			creature.StartFreeCourse();
		}
		while (creatures[0].IsInMiddleOfCourse)
		{
			yield return null;
		}
		for (int i = 0; i < creatures.Count; i++)
		{
			creatures[i].PauseAllLogic();
		}
	}
}
