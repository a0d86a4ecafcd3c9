// Stand-in for ScrollRectEnsureVisible (a public Unity-forum UI snippet, global namespace): a component beside a
// ScrollRect that scrolls its content so that a given item sits in the middle of the viewport (as far as the
// content reaches), at once or over animationTime seconds of unscaled time.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour
{
    public float animationTime = 0.15f;

    private Coroutine animating;

    public void CenterOnItem(RectTransform target, bool animate)
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null || scrollRect.content == null || target == null)
            return;

        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
        Vector3[] corners = new Vector3[4];

        target.GetWorldCorners(corners);
        Vector3 targetCenter = (corners[0] + corners[2]) * 0.5f;
        scrollRect.content.GetWorldCorners(corners);
        Vector3 contentMin = corners[0];
        Vector3 contentSize = corners[2] - corners[0];
        viewport.GetWorldCorners(corners);
        Vector3 viewportSize = corners[2] - corners[0];

        Vector2 goal = scrollRect.normalizedPosition;
        float scrollableX = contentSize.x - viewportSize.x;
        if (scrollRect.horizontal && scrollableX > 0f)
            goal.x = Mathf.Clamp01((targetCenter.x - contentMin.x - viewportSize.x * 0.5f) / scrollableX);
        float scrollableY = contentSize.y - viewportSize.y;
        if (scrollRect.vertical && scrollableY > 0f)
            goal.y = Mathf.Clamp01((targetCenter.y - contentMin.y - viewportSize.y * 0.5f) / scrollableY);

        if (animating != null)
        {
            StopCoroutine(animating);
            animating = null;
        }
        if (animate && animationTime > 0f && isActiveAndEnabled)
            animating = StartCoroutine(ScrollTo(scrollRect, goal));
        else
            scrollRect.normalizedPosition = goal;
    }

    private IEnumerator ScrollTo(ScrollRect scrollRect, Vector2 goal)
    {
        Vector2 from = scrollRect.normalizedPosition;
        float elapsed = 0f;
        while (elapsed < animationTime)
        {
            elapsed += Time.unscaledDeltaTime;
            scrollRect.normalizedPosition = Vector2.Lerp(from, goal, Mathf.Clamp01(elapsed / animationTime));
            yield return null;
        }
        animating = null;
    }
}
