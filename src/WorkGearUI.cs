using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The workers an action needs: how many (from min to max) and of which kind.
/// </summary>
public class WorkGearUI : MonoBehaviour
{
    public TextUI textUI;
    public Image workerIconUI;

    public void Initialise()
    {
        SetWorkersNeeded(0, 0, null);
    }

    public void SetWorkersNeeded(int min, int max, CreatureDefinition workerDef)
    {
        if (textUI != null)
        {
            textUI.Text = min == max ? min.ToString() : min + "-" + max;
        }
        if (workerIconUI != null)
        {
            workerIconUI.sprite = workerDef != null ? workerDef.SpecificIcon : SpritesHandler.Instance.pipAdultIcon;
        }
    }
}
