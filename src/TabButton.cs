using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A tab of a TabButtonsGroup: a click selects it in its group, and it stays pressed while selected.
/// </summary>
public class TabButton : InteractableUIElement, IPointerClickHandler
{
    public int tabGroupIndex;

    public TabButtonsGroup Group { get; set; }

    public virtual void SetSelected(bool choice)
    {
        // The pressed look needs the Button's image; a tab without one just keeps its state.
        Button b = GetComponent<Button>();
        if (b == null || b.image != null)
        {
            KeepPressed(choice, true);
        }
    }

    public override void Activate()
    {
        if (!CanInteract())
        {
            return;
        }
        TabButtonsGroup group = Group != null ? Group : GetComponentInParent<TabButtonsGroup>();
        if (group != null)
        {
            group.HandleTabSelected(this);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GetComponent<Button>() == null)
        {
            Activate();
        }
    }
}
