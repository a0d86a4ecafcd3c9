using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icon of a difficulty (highscore filters).
/// </summary>
public class UIDifficulty : MonoBehaviour
{
    public Image iconUI;

    public void SetDifficulty(DifficultyChoice difficulty, bool withName)
    {
        if (iconUI != null)
        {
            iconUI.sprite = SpritesHandler.Instance.GetGeneralIcon("difficulty_" + difficulty.ToString().ToLower());
        }
    }
}
