using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gem value on a scale: its icon and its number; hidden at zero.
/// </summary>
public class DefenseValueUI : GameUIElement
{
    public Image iconUI;
    public TextUI textUI;

    public void Initialise()
    {
        if (iconUI == null) iconUI = GetComponentInChildren<Image>();
        if (textUI == null) textUI = GetComponentInChildren<TextUI>();
    }

    public void Set(int v)
    {
        if (textUI != null) textUI.Text = v.ToString();
        this.SetActive(v != 0);
    }
}
