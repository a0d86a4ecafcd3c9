using UnityEngine;

/// <summary>
/// A curtain over the screen below a layer: shown while a panel of its layer is open, so what is
/// behind is covered. Show and ForceShown put it up, Hide takes it away
/// (through the CanvasGroup of its object, when it has one).
/// </summary>
public class SiparioPanelController : MonoBehaviour
{
    public InputEnabler.InputLayer layer;

    private CanvasGroup canvasGroup;

    private CanvasGroup Group
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            return canvasGroup;
        }
    }

    public void Show()
    {
        SetAlpha(1f);
    }

    public void ForceShown()
    {
        SetAlpha(1f);
    }

    public void Hide()
    {
        SetAlpha(0f);
    }

    private void SetAlpha(float alpha)
    {
        if (Group != null)
        {
            Group.alpha = alpha;
            Group.blocksRaycasts = alpha > 0f;
        }
    }
}
