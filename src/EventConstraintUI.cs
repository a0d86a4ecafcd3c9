/*
 * Fills one constraint row with an icon, text and tooltip, taken either from an EventConstraint or
 * from a general icon name and a localisation key.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventConstraintUI : GameUIElement
{
    public Image image;
    public TextUI textUI;

    public void SetConstraint(EventConstraint constraint)
    {
        image.sprite = constraint.Sprite;
        textUI.Text = constraint.Text;
        gameObject.GetOrAddComponent<OhTooltip>().text = constraint.TooltipText;
    }

    public void SetNone()
    {
        SetNamed("blank", "constraint_none");
    }

    /// <summary>
    /// The tooltip key is "tp_" plus the key with the same parameters, e.g. SetNone gives
    /// "constraint_none" and "tp_constraint_none" with the "blank" icon.
    /// </summary>
    public void SetNamed(string iconName, string key, params string[] pars)
    {
        image.sprite = SpritesHandler.Instance.GetGeneralIcon(iconName);
        textUI.Text = Cat.Localization.LocalizationEngine.GetText(key, pars);
        gameObject.GetOrAddComponent<OhTooltip>().text = Cat.Localization.LocalizationEngine.GetText("tp_" + key, pars);
    }
}
