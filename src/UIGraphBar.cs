/*
 * Drives one bar of a UI graph: its height, two text labels and an optional icon, each set
 * directly on linked UI components.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIGraphBar : MonoBehaviour
{
    public Image barImage;
    public TextMeshProUGUI labelXUI;
    public TextMeshProUGUI labelYUI;
    public Image xIcon;

    /// <summary>
    /// v becomes the bar's height in rect units, with no clamping or scaling.
    /// </summary>
    public void SetValue(float v)
    {
        (barImage.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, v);
    }

    public void SetLabelX(string s)
    {
        labelXUI.text = s;
    }

    public void SetLabelY(string s)
    {
        labelYUI.text = s;
    }

    public void SetIconX(Sprite icon)
    {
        xIcon.sprite = icon;
        // A null sprite hides the icon.
        xIcon.enabled = (icon != null);
    }
}
