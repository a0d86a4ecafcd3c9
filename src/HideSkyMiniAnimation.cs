/*
 * Calls the intro camera's MoveToLevel with false, waits 1.5 seconds, then hides everything on the
 * sky screen, so the hide comes after the camera call.
 */
using UnityEngine;
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class HideSkyMiniAnimation : AbstractMiniAnimation
{
	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		Game.I.cameraIntroController.MoveToLevel(false);
		yield return new UnityEngine.WaitForSeconds(1.5f);
		Game.I.skyScreen.HideAll();
	}
}
