/*
 * Shows a trait: its pretty name fitted into the text when a text UI is set, the sprite for its
 * trait type, and a tooltip fed with the trait.
 */
using UnityEngine;
using UnityEngine.UI;

public class TraitIconUI : InteractableUIElement
{
    public Image iconUI;
    public TextUI textUI;
    public void Assign(ParameterizedTrait ptr)
    {
        if (textUI != null)
        {
            UIUtils.FitText(textUI, ptr.GetPrettyName(false));
        }
        iconUI.sprite = SpritesHandler.Instance.GetTraitTypeSprite(ptr.trait.TraitType);
        gameObject.GetOrAddComponent<OhTooltip>().Fed = ptr;
    }
}
