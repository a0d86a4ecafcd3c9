/*
 * Unpauses each event creature and sends it to its own position shifted by a fixed pixel offset,
 * so a group keeps its layout, then can wait on the moving check.
 */
using UnityEngine;
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MoveToDeltaPosMiniAnimation : AbstractMiniAnimation
{
    public bool waitForEnd = true;
	/// <summary>
	/// Offset in pixels; values serialized under the name deltaPos still load into this field.
	/// </summary>
	[FormerlySerializedAs("deltaPos")]public Vector3 deltaPixelPos;
	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		foreach (var creature in creatures)
		{
            creature.ClearPauseLogic();
		}

		for (int i = 0; i < creatures.Count; i++)
		{
			// PIXEL_SIZE is 1/64, so a pixel offset of (64, 0, 0) moves a creature one unit right.
			UnityEngine.Vector3 targetpos = creatures[i].transform.position + deltaPixelPos * ViewGrid.PIXEL_SIZE;
            creatures[i].Do_TravelToPoint(targetpos);
		}

        if (waitForEnd)
        {
			yield return CreaturesHandler.AnyCreatureIsStillMovingCO(creatures);
		}
	}
}
