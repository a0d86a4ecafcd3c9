using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the highscores screen: rank, player, score and the day reached, with the player's
/// avatar for online tables and a highlight on the score of the run just ended.
/// </summary>
public class HighscoreInstance : MonoBehaviour
{
    public TextUI orderText;
    public TextUI nameText;
    public TextUI scoreText;
    public TextUI turnText;
    public RawImage avatarImage;
    public GameObject currentHighlight;

    public void Initialise()
    {
        Clear();
    }

    /// <summary>
    /// Shows hs at rank index + 1; a null hs is an empty slot of the table and shows its rank
    /// only.
    /// </summary>
    public void SetHighscore(HighScore hs, int index, bool isCurrent, bool showAvatarIcon)
    {
        orderText.Text = (index + 1).ToString();

        if (hs == null)
        {
            nameText.Text = "";
            scoreText.Text = "";
            turnText.Text = "";
            SetAvatar(null, false);
            SetHighlight(false);
            return;
        }

        nameText.Text = hs.playerName ?? "";
        scoreText.Text = hs.score.ToString();
        turnText.Text = hs.turn.ToString();
        SetAvatar(hs.userIcon, showAvatarIcon);
        SetHighlight(isCurrent);
    }

    public void Clear()
    {
        orderText.Text = "";
        nameText.Text = "";
        scoreText.Text = "";
        turnText.Text = "";
        SetAvatar(null, false);
        SetHighlight(false);
    }

    private void SetAvatar(Texture2D icon, bool show)
    {
        if (avatarImage == null)
        {
            return;
        }

        avatarImage.texture = icon;
        avatarImage.gameObject.SetActive(show && icon != null);
    }

    private void SetHighlight(bool on)
    {
        if (currentHighlight != null)
        {
            currentHighlight.SetActive(on);
        }
    }
}
