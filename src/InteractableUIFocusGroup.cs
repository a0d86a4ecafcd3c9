using UnityEngine;

/// <summary>
/// Focus group for the interactable UI elements that can currently be interacted with
/// </summary>
public class InteractableUIFocusGroup : InputFocusGroupUI<InteractableUIElement>
{
	protected override bool ConsiderInList(InteractableUIElement item)
	{
		// Only items that can be interacted with at refresh time are gathered; the list is rebuilt
		// on each StartFocusing.
		return item.CanInteract();
	}
}
