using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A button that calls back its action when clicked (through its Button, or the pointer when it
/// has none) or when its key is pressed.
/// </summary>
public class ActionButton : InteractableUIElement, IPointerClickHandler
{
    public Action action;

    /// <summary>
    /// Called back by the side action (the right click) on the button.
    /// </summary>
    public Action sideAction;

    private bool interactable = true;

    /// <summary>
    /// genericSetGO: the Button component is switched on and off with it too.
    /// </summary>
    public new void SetInteractable(bool choice, bool genericSetGO = true)
    {
        interactable = choice;
        base.SetInteractable(choice, genericSetGO);
    }

    public override bool CanInteract()
    {
        return interactable && base.CanInteract();
    }

    public override void Activate()
    {
        if (!CanInteract())
        {
            return;
        }
        action?.Invoke();
    }

    public override void ActivateSide()
    {
        if (!CanInteract())
        {
            return;
        }
        sideAction?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            ActivateSide();
        }
        // With a Button the click comes through its onClick.
        else if (GetComponent<Button>() == null)
        {
            Activate();
        }
    }
}
