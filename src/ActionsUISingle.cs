/*
 * Shows a creature count as text and raises OnClick when activated, but only while CanInteract
 * allows it. A pointer click calls Activate only when the object has no Button, so the click is
 * not handled here when a Button is present.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One count of creatures (icon and number); a click calls OnClick.
/// </summary>
public class ActionsUISingle : InteractableUIElement, IPointerClickHandler
{
    public Image iconUI;
    public TextUI textUI;

    public event Action OnClick;

    public void SetTotal(int total)
    {
        if (textUI != null)
        {
            textUI.Text = total.ToString();
        }
    }

    public void ConnectToAgepedia(IGEDFeedback ged)
    {
        ConnectToAgepedia(ged, InfoType.Name);
    }

    public override void Activate()
    {
        if (!CanInteract())
        {
            return;
        }
        OnClick?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GetComponent<Button>() == null)
        {
            Activate();
        }
    }
}
