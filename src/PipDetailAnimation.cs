using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A detail drawn over a villager (a hat, hair, a chin): at each frame of the villager's animation
/// it moves to the place that its data gives for that animation and frame (pixels from the
/// villager), mirrored or not, in front of or behind the villager.
/// </summary>
public class PipDetailAnimation : MonoBehaviour
{
    public DetailAnimationDataContainer detailData;

    /// <summary>
    /// Pixels added to every frame's vertical offset.
    /// </summary>
    protected virtual int y_offset
    {
        get { return 0; }
    }

    /// <summary>
    /// Depth relative to the villager (negative is in front).
    /// </summary>
    protected virtual float RELATIVE_DEPTH
    {
        get { return -0.02f; }
    }

    public void HandleSpriteSwap(AnimChoice anim, int frameIndex)
    {
        DetailAnimationFrameData frame = FindFrame(detailData, anim, frameIndex, 0);
        if (frame == null)
        {
            return;
        }
        float depth = frame.pos == DetailPos.Back ? -RELATIVE_DEPTH : RELATIVE_DEPTH;
        transform.localPosition = new Vector3(ViewGrid.PixelToWorld(frame.dX), ViewGrid.PixelToWorld(frame.dY + y_offset), depth);
    }

    /// <summary>
    /// The frame's data: from the entry of the animation (or the one it copies), else from the
    /// container it is based on.
    /// </summary>
    private static DetailAnimationFrameData FindFrame(DetailAnimationDataContainer container, AnimChoice anim, int frameIndex, int depth)
    {
        if (container == null || depth > 8)
        {
            return null;
        }
        List<DetailAnimationData> datas = container.datas;
        DetailAnimationData data = datas != null ? datas.Find(d => d.animChoice == anim) : null;
        if (data != null && data.copyFromChoice != AnimChoice.NONE && data.copyFromChoice != anim)
        {
            return FindFrame(container, data.copyFromChoice, frameIndex, depth + 1);
        }
        if (data != null && data.frameDatas != null && data.frameDatas.Length > 0)
        {
            return data.frameDatas[Mathf.Clamp(frameIndex, 0, data.frameDatas.Length - 1)];
        }
        return FindFrame(container.baseFrom, anim, frameIndex, depth + 1);
    }
}
