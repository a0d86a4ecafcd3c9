using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A villager's row in the recap: name and state; with a controller, its own focus group and the
/// icons of what the controller does on it.
/// </summary>
public class CreatureRecapInfoUI : InteractableUIElement, IPointerClickHandler
{
    public TextUI nameTextUI;
    public TextUI stateTextUI;
    public GameObject nameControllerIconUI;
    public GameObject selectControllerIconUI;
    public InputFocusGroupNonGeneric FocusGroup;

    public Pipo Pipo { get; private set; }

    public void SetCreature(Pipo pipo)
    {
        Pipo = pipo;
        if (nameTextUI != null)
        {
            nameTextUI.Text = pipo != null ? pipo.OwnName(true) : string.Empty;
        }
        if (stateTextUI != null)
        {
            stateTextUI.Text = pipo == null ? string.Empty : Cat.Localization.LocalizationEngine.GetText(pipo.IsDead() ? "creature_dead" : "creature_alive");
        }
    }

    /// <summary>
    /// A click shows the villager.
    /// </summary>
    public override void Activate()
    {
        if (Pipo != null)
        {
            int index = 0;
            PulseUtilities.PulseCycling(new System.Collections.Generic.List<Pipo> { Pipo }, ref index, PulseType.Neutral);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Activate();
    }
}
