/*
 * Flashes the screen in a color through the game's screen flash GUI and waits until that flash
 * coroutine ends. Speed picks the short or slow flash and type picks the game-only or all variant,
 * giving four combinations.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class FlashColorMiniAnimation : AbstractMiniAnimation
{
	public enum FlashType
	{
		Game,
		All
	}
    
	public enum FlashSpeed
	{
		Fast,
		Slow
	}

	/// <summary>
	/// Passed to every flash call; defaults to white.
	/// </summary>
	public UnityEngine.Color color = UnityEngine.Color.white;
	public FlashSpeed flashSpeed;
	public FlashType flashType;

	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		switch (flashSpeed)
		{
			case FlashSpeed.Fast:
				switch (flashType)
				{
					case FlashType.Game:
						yield return Game.I.screenFlashGui.FlashGameShortCO(color);
						break;
					case FlashType.All:
						yield return Game.I.screenFlashGui.FlashAllShortCO(color);
						break;
				}
				break;
			case FlashSpeed.Slow:
				switch (flashType)
				{
					case FlashType.Game:
						yield return Game.I.screenFlashGui.FlashGameSlowCO(color);
						break;
					case FlashType.All:
						yield return Game.I.screenFlashGui.FlashAllSlowCO(color);
						break;
				}
				break;
		}
	}
}
