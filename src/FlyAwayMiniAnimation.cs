/*
 * Plays each creature's fly-away animation in list order, waiting for one to finish before
 * starting the next; targets and data are not used.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class FlyAwayMiniAnimation : AbstractMiniAnimation
{
	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		for (int i = 0; i < creatures.Count; i++)
		{
			yield return StartCoroutine(creatures[i].FlyAwayAnimationCO());
		}
	}
}
