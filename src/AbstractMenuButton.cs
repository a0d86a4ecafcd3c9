using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A menu button: a click (or its key) switches isOn and runs PerformLogic with it.
/// </summary>
public abstract class AbstractMenuButton : InteractableUIElement, IPointerClickHandler
{
    public bool isOn;

    public override void Awake()
    {
        base.Awake();
    }

    public abstract void PerformLogic(bool isOn);

    public override void Activate()
    {
        if (!CanInteract())
        {
            return;
        }
        isOn = !isOn;
        PerformLogic(isOn);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GetComponent<Button>() == null)
        {
            Activate();
        }
    }
}
