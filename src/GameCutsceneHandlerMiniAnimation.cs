/*
 * Plays the first doom event cutscene and waits for it to end; in the editor, validation renames
 * the object to Cutscene when it sits in a scene under a StartSequenceGeneralAnimation.
 */
using UnityEngine;
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class GameCutsceneHandlerMiniAnimation : AbstractMiniAnimation
{
	private void OnValidate()
	{
		if (!gameObject.scene.IsValid())
			return;
		if (GetComponentInParent<StartSequenceGeneralAnimation>() != null)
		{
			name = "Cutscene";
		}
	}

	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		yield return Game.I.GameCutscenesHandler.CutsceneFirstDoomEventCO();
	}
}
