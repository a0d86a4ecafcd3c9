/*
 * On each enable, shows the random seed times a fixed factor in the localized ui_seed text and
 * sets the tooltip key.
 */
using Cat.Localization;
using UnityEngine;

public class SeedUI : GameUIElement
{
    public TextUI textUI;
    public void OnEnable()
    {
        string text = (CRandom.I.Seed * 2301).ToString();
        textUI.Text = Cat.Localization.LocalizationEngine.GetText("ui_seed", new string[]
        {
            text
        });
        gameObject.GetOrAddComponent<OhTooltip>().key = "ui_seed_details";
    }
}
