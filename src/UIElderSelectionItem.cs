using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The elder chosen in the new game menu: portrait and name.
/// </summary>
public class UIElderSelectionItem : MonoBehaviour
{
    public Image iconUI;
    public TextUI nameUI;

    public void SetElderDef(ElderDefinition def)
    {
        if (iconUI != null)
        {
            iconUI.sprite = def != null ? def.SpecificIcon : null;
        }
        if (nameUI != null)
        {
            nameUI.Text = def != null ? def.GetPrettyName(true) : string.Empty;
        }
    }
}
