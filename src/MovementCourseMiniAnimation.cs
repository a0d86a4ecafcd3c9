using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MovementCourseMiniAnimation : AbstractMiniAnimation
{
	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		var mbh = GetComponent<MovementBehaviour>();
		for (int i = 0; i < creatures.Count; i++)
		{
			var ci = creatures[i];
			ci.ClearPauseLogic();
			// The course length is the blueprint's maxDuration.
			ci.AddNewMovementFromBlueprintToExistingCourse(mbh, mbh.maxDuration);
			ci.StartFreeCourse();
		}
		// Only the first creature's course is watched; the others may still be moving when
		// everyone is paused again.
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
