/*
 * On Awake, labels a difficulty filter button with localized text and sets a matching difficulty
 * display, both derived from its filter tag.
 */
using System;
using Cat.Localization;
using UnityEngine;

public class HighscoreFilterButton : MonoBehaviour
{
    public void Awake()
    {
        // The text key is difficulty_ followed by the lowercased tag name.
        this.textUI.Text = LocalizationEngine.GetText("difficulty_" + this.filterTag.ToString().ToLower(), Array.Empty<string>());
        this.uiDifficulty.SetDifficulty(EnumUtils.Parse<DifficultyChoice>(this.filterTag.ToString().ToLower()), false);
    }

    public DifficultyChoice filterTag;

    public UIDifficulty uiDifficulty;

    public TextUI textUI;
}
