/*
 * UI variant that writes the RectTransform's anchoredPosition instead, rounding x and y to whole
 * pixels when not moving and dropping z.
 */
using UnityEngine;

public class PixelUITransform : PixelTransform
{
    private Ref<RectTransform> uiRectTrRef;

    public override void SetPos(Vector3 p, bool moving = false)
    {
        if (uiRectTrRef.isNull)
            uiRectTrRef.Set(transform as RectTransform);
        
        smoothPos = p;

        if (moving)
            uiRectTrRef.reference.anchoredPosition = new Vector2(smoothPos.x, smoothPos.y);
        else
            uiRectTrRef.reference.anchoredPosition = new Vector2(Mathf.RoundToInt(smoothPos.x),
                Mathf.RoundToInt(smoothPos.y));
    }

    public override void SetLocalPos(Vector3 p, bool moving = false)
    {
        // The base call also writes localPosition, snapped by ViewGrid unless moving, before
        // anchoredPosition is set; SetPos makes no such base call.
        base.SetLocalPos(p, moving);
        
        if (uiRectTrRef.isNull)
            uiRectTrRef.Set(transform as RectTransform);
        
        smoothLocalPos = p;

        if (moving)
            uiRectTrRef.reference.anchoredPosition = new Vector2(smoothLocalPos.x, smoothLocalPos.y);
        else
            uiRectTrRef.reference.anchoredPosition = new Vector2(Mathf.RoundToInt(smoothLocalPos.x),
                Mathf.RoundToInt(smoothLocalPos.y));
    }
}
