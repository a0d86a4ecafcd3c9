/*
 * Each time the button is enabled, its label is refreshed from localization.
 */
using System;
using Cat.Localization;
using UnityEngine;

public class HighscoreSourceButton : MonoBehaviour
{
    public void OnEnable()
    {
        // The key is highscore_filter_ followed by the source's enum name.
        this.textUI.Text = LocalizationEngine.GetText(string.Format("highscore_filter_{0}", this.source), Array.Empty<string>());
    }

    public HighscoreSource source;

    public TextUI textUI;
}
