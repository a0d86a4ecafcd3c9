using UnityEngine;

/// <summary>
/// The tooltip: the text (and the second, smaller text) of the element the pointer is over, shown
/// while it stays there. DelayOption is the player's tooltip delay (options).
/// </summary>
public class ToolTipPopUp : GameUIElement
{
    public TextUI textUI;
    public TextUI text2UI;

    public FloatOption DelayOption = new FloatOption(0, 9);

    public GameVisualElement HoveredElement { get; private set; }

    public string Text { get; private set; } = string.Empty;

    public string Text2 { get; private set; } = string.Empty;

    public bool IsShowing { get; private set; }

    public void StartHover(GameVisualElement element, string text, string text2)
    {
        // An element with nothing to tell leaves the tooltip of another that it holds (entered first).
        if (string.IsNullOrEmpty(text) && IsShowing && HoveredElement != element)
        {
            return;
        }
        if (HoveredElement != null && HoveredElement != element)
        {
            HoveredElement.hoveringTP = false;
        }
        HoveredElement = element;
        Text = text ?? string.Empty;
        Text2 = text2 ?? string.Empty;

        if (string.IsNullOrEmpty(Text))
        {
            HideTooltip();
            return;
        }
        if (element != null)
        {
            element.hoveringTP = true;
        }
        Part(ref textUI, "TooltipText").Text = Text;
        Part(ref text2UI, "TooltipText2").Text = Text2;
        textUI.gameObject.SetActive(true);
        text2UI.gameObject.SetActive(!string.IsNullOrEmpty(Text2));
        IsShowing = true;
    }

    /// <summary>
    /// The pointer left the element: its tooltip goes (another element's stays).
    /// </summary>
    public void StopHover_OnElement(GameVisualElement element)
    {
        if (element != null)
        {
            element.hoveringTP = false;
        }
        if (element != HoveredElement)
        {
            return;
        }
        HoveredElement = null;
        HideTooltip();
    }

    private void HideTooltip()
    {
        IsShowing = false;
        Text = string.Empty;
        Text2 = string.Empty;
        if (textUI != null)
        {
            textUI.gameObject.SetActive(false);
        }
        if (text2UI != null)
        {
            text2UI.gameObject.SetActive(false);
        }
    }

    private TextUI Part(ref TextUI part, string partName)
    {
        if (part == null)
        {
            GameObject go = new GameObject(partName);
            go.transform.SetParent(transform, false);
            part = go.AddComponent<TextUI>();
        }
        return part;
    }
}
