/*
 * Makes each creature jump in turn, waiting for each jump to finish; with a shared target, each
 * jump's spans become the pixel offset from that creature to the target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JumpMiniAnimation : AbstractMiniAnimation
{
	public int verticalSpan = 0;
	
	public int verticalHeight = 60;
	public int horizontalSpan = 20;
	public float duration = 0.5f;
	public int nSpins = 0;
	public bool toSharedTarget = false;

	protected override IEnumerator AnimateAllCO(List<Creature> creatures, List<GameWorldElement> targets, SSGAData data)
	{		
		for(int i=0; i<creatures.Count; ++i)
		{
			
			bool useHorizHoverSpan = true;
			// With no shared target found, the creature makes its plain jump.
			if(toSharedTarget && data.sharedTargetGO != null)
			{
				// This writes the component's own fields, so after the loop they still hold the
				// last creature's offsets.
				horizontalSpan = 
				ViewGrid.WorldToPixel( 
				data.sharedTargetGO.transform.position.x - creatures[i].transform.position.x);
				verticalSpan = ViewGrid.WorldToPixel(
				data.sharedTargetGO.transform.position.y - creatures[i].transform.position.y);
				
				useHorizHoverSpan = false;
			}
		
			// Yielding the nested coroutine makes the jumps run one after another rather than all
			// at once.
			yield return StartCoroutine(
				creatures[i].PerformJumpAnimationCO( 
					verticalHeight, horizontalSpan, verticalSpan, duration, nSpins, useHorizHoverSpan));
		}
	}
}
