/*
 * A ScrollRect whose wheel scrolling first cancels any leftover drag inertia velocity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdvancedScrollRect : ScrollRect
{
    public override void OnScroll(PointerEventData data)
    {
        velocity = Vector2.zero;
        base.OnScroll(data);  
    }
}
