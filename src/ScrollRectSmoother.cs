/*
 * Animates a ScrollRect's normalized position from where it is now to a target over duration
 * seconds. Unscaled time is used, so it still moves while timeScale is zero. Each MoveTo stops any
 * running move and starts again from the current position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Moves a scroll rect to a position smoothly.
/// </summary>
public class ScrollRectSmoother : MonoBehaviour
{
    public ScrollRect scrollRect;
    public float duration = 0.2f;

    private Coroutine routine;

    public void MoveTo(Vector2 normalizedPosition)
    {
        if (scrollRect == null)
        {
            scrollRect = GetComponent<ScrollRect>();
        }
        if (scrollRect == null)
        {
            return;
        }
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        // A coroutine can't run on an inactive object, and a zero duration would divide by zero
        // below. In both cases the position jumps straight to the target.
        if (!isActiveAndEnabled || duration <= 0)
        {
            scrollRect.normalizedPosition = normalizedPosition;
            return;
        }
        routine = StartCoroutine(MoveCO(scrollRect.normalizedPosition, normalizedPosition));
    }

    private IEnumerator MoveCO(Vector2 from, Vector2 to)
    {
        float t = 0;
        while (t < 1)
        {
            // With duration 0.2 at 60 fps, each frame adds about 0.083, reaching 1 after 12
            // frames. Clamp01 keeps the last step from overshooting the target.
            t += Time.unscaledDeltaTime / duration;
            scrollRect.normalizedPosition = Vector2.Lerp(from, to, Mathf.Clamp01(t));
            yield return null;
        }
        routine = null;
    }
}
