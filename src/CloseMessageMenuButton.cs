using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The close button of a message panel: a click closes it, and so does the back input while the
/// controller's focus is on the panel.
/// </summary>
public class CloseMessageMenuButton : InteractableUIElement, IPointerClickHandler
{
    public MessagePanel message;

    public bool ControllerFocused;

    public override void Update()
    {
        base.Update();
        if (ControllerFocused && StaticInput.InputDown(GameInput.back) && CanInteract())
        {
            Activate();
        }
    }

    public override void Activate()
    {
        if (message == null)
        {
            message = GetComponentInParent<MessagePanel>();
        }
        if (message != null)
        {
            message.CloseMessage();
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
