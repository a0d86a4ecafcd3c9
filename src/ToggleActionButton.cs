using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that switches between on and off at each click and calls back actionToggle with the new state.
/// </summary>
public class ToggleActionButton : InteractableUIElement, IPointerClickHandler
{
    public Action<bool> actionToggle;

    public bool isOn;

    public override void Activate()
    {
        if (!CanInteract())
        {
            return;
        }
        isOn = !isOn;
        actionToggle?.Invoke(isOn);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GetComponent<Button>() == null)
        {
            Activate();
        }
    }
}
