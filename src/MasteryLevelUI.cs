using UnityEngine;

/// <summary>
/// The mastery level an elder has reached (-1: none shown): one mark per level.
/// </summary>
public class MasteryLevelUI : MonoBehaviour
{
    public GameObject[] levelMarks = new GameObject[0];
    public TextUI textUI;

    public void Initialise()
    {
        Refresh(-1);
    }

    public void Refresh(int level)
    {
        for (int i = 0; i < levelMarks.Length; i++)
        {
            if (levelMarks[i] != null)
            {
                levelMarks[i].SetActive(i < level);
            }
        }
        if (textUI != null)
        {
            textUI.Text = level >= 0 ? level.ToString() : string.Empty;
        }
    }
}
