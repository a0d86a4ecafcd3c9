/*
 * Tracks whether the pointer is over this element. On each frame while it is, it opens the
 * encyclopedia entry for def when the encyclopedia input goes down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Opens the encyclopedia at its definition when the encyclopedia input is pressed over it.
/// </summary>
public class ActivateAgepedia : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameElementDefinition def;

    public bool IsHovered { get; private set; }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IsHovered = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IsHovered = false;
    }

    /// <summary>
    /// Clearing the flag on disable means a re-enabled element needs a new pointer enter before the
    /// input opens the entry again.
    /// </summary>
    private void OnDisable()
    {
        IsHovered = false;
    }

    private void Update()
    {
        if (IsHovered && def != null && StaticInput.InputDown(GameInput.optionAgepedia))
        {
            Open();
        }
    }

    public void Open()
    {
        if (def != null && Game.I != null && Game.I.eventopedia != null)
        {
            Game.I.eventopedia.MakeAppearAndShowInfoFor(def, true, false);
        }
    }
}
