/*
 * Shows one trait. SetTrait sets the icon for the trait's type, feeds the trait to a tooltip on
 * this object (added if there is none), and refreshes the name. showName decides whether the text
 * is filled and visible.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trait card: its type icon, and its name when asked to.
/// </summary>
public class TraitGUI : InteractableUIElement
{
    public Image iconUI;
    public TextUI textUI;

    public bool showName = true;

    public ParameterizedTrait Trait { get; private set; }

    public void ShowName(bool choice)
    {
        showName = choice;
        RefreshName();
    }

    public void SetTrait(ParameterizedTrait trait)
    {
        Trait = trait;
        if (trait == null)
        {
            // Clearing the trait only disconnects Agepedia and empties the name. The icon and the
            // tooltip's data are left as they were.
            DisconnectAgepedia();
            RefreshName();
            return;
        }
        if (iconUI != null)
        {
            iconUI.sprite = SpritesHandler.Instance.GetTraitTypeSprite(trait.trait.TraitType);
        }
        gameObject.GetOrAddComponent<OhTooltip>().Fed = trait;
        RefreshName();
    }

    private void RefreshName()
    {
        if (textUI == null)
        {
            return;
        }
        // When names are off, or there is no trait, the text is emptied as well as hidden.
        textUI.Text = showName && Trait != null ? Trait.GetPrettyName(false) : string.Empty;
        textUI.SetActive(showName);
    }
}
