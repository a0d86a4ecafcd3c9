using UnityEngine;

/// <summary>
/// Fits the height of its rect to its active children (stacked), when triggered.
/// </summary>
public class ActualContentFitter : MonoBehaviour
{
    public float padding;

    public void Trigger()
    {
        RectTransform rt = transform as RectTransform;
        if (rt == null)
        {
            return;
        }
        float height = padding;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            RectTransform childRt = child as RectTransform;
            if (child.gameObject.activeSelf && childRt != null)
            {
                height += childRt.rect.height;
            }
        }
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
    }
}
