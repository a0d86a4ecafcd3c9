using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icon of a difficulty (highscore filters).
/// </summary>
public class UIDifficulty : MonoBehaviour
{
    public Image iconUI;

    public DifficultyChoice Difficulty { get; private set; }

    public void SetDifficulty(DifficultyChoice difficulty, bool withName)
    {
        Difficulty = difficulty;
        if (iconUI != null)
        {
            iconUI.sprite = SpritesHandler.Instance.GetGeneralIcon("difficulty_" + difficulty.ToString().ToLower());
        }
    }
}
