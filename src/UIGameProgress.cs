using Cat.Localization;
using UnityEngine;

/// <summary>
/// The progress of the saved story (current slot menu): its day, year and score, or nothing.
/// </summary>
public class UIGameProgress : MonoBehaviour
{
    public TextUI textUI;

    public void SetProgress(HighScore progress)
    {
        if (textUI != null)
        {
            textUI.Text = progress == null ? string.Empty
                : LocalizationEngine.GetText("progress_day_year_score", progress.day.ToString(), progress.year.ToString(), progress.score.ToString());
        }
    }

    public void SetEmptyProgress()
    {
        SetProgress(null);
    }
}
