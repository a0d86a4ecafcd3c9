using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class JustWaitMiniAnimation : AbstractMiniAnimation
{
    public bool useGlobalPeriod = true;
    public float globalPeriodMultiplier = 1f;
	public float period = 1f;

	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		// With waits removed the step ends at once.
		if (TConfig.I.SuperFastPassTurn_RemoveWaits)
		{
			yield break;
		}

		if (useGlobalPeriod)
		{
			// The global period overwrites the period field, so the stored value changes after the
			// first run.
			period = FlowConfig.I.miniAnimationWaitTime * globalPeriodMultiplier;
		}

		if (Game.I.passTurnController.IsSkipping)
		{
			// While a turn is being skipped, the wait is scaled by the skip multiplier.
			period *= FlowConfig.I.skipEventPeriodMultiplier;
		}
		yield return new UnityEngine.WaitForSeconds(period);
	}
}
