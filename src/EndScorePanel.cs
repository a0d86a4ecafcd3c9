/*
 * Fills the score texts from a HighScore: the total, then a line for every ScoreType with its
 * value and the points from the handler's multiplier.
 */
using System;
using System.Text;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Shows the score of the run just ended: the total, and each part's value with the points it
/// gave.
/// </summary>
public class EndScorePanel : MonoBehaviour
{
    public TextUI scoreText;
    public TextUI detailsText;

    public void AssignLatestScore(HighScore hs)
    {
        // A null score blanks both texts.
        if (hs == null)
        {
            scoreText.Text = "";
            detailsText.Text = "";
            return;
        }

        scoreText.Text = hs.score.ToString();

        StringBuilder details = new StringBuilder();
        foreach (ScoreType scoreType in Enum.GetValues(typeof(ScoreType)))
        {
            int value = hs.GetValue(scoreType);
            // For example, value 5 with multiplier 1.5 gives 7.5, which is shown floored as "(7)".
            float points = value * Game.I.highScoreHandler.GetMultiplier(scoreType);
            details.AppendLine($"{Label(scoreType)}: {value} ({Mathf.FloorToInt(points)})");
        }
        detailsText.Text = details.ToString();
    }

    private static string Label(ScoreType scoreType)
    {
        string label = LocalizationEngine.GetTextOrNone("score_" + scoreType.ToString().ToLower());
        // Falls back to the enum name when no localized text exists.
        return string.IsNullOrEmpty(label) ? scoreType.ToString() : label;
    }
}
