using Cat.Localization;
using UnityEngine;

/// <summary>
/// The difficulty tabs of the new game menu, with the text of the chosen difficulty.
/// </summary>
public class DifficultyTabs : MonoBehaviour
{
    public TextUI textUI;

    /// <summary>
    /// A difficulty tab selected shows its text.
    /// </summary>
    private void Awake()
    {
        TabButtonsGroup group = GetComponent<TabButtonsGroup>();
        if (group != null)
        {
            group.onTabSelection += tab =>
            {
                if (tab is DifficultyChoiceUI choice)
                {
                    RefreshText(choice.difficulty);
                }
            };
        }
    }

    public void RefreshText(DifficultyChoice choice)
    {
        if (textUI != null)
        {
            textUI.Text = LocalizationEngine.GetText("difficulty_" + choice.ToString().ToLower());
        }
    }
}
