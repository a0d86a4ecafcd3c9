using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The workers an action needs: how many (from min to max) and of which kind.
/// </summary>
public class WorkGearUI : MonoBehaviour
{
    public TextUI textUI;
    public Image workerIconUI;

    public int MinWorkers { get; private set; }
    public int MaxWorkers { get; private set; }
    public CreatureDefinition WorkerDef { get; private set; }

    public void Initialise()
    {
        SetWorkersNeeded(0, 0, null);
    }

    public void SetWorkersNeeded(int min, int max, CreatureDefinition workerDef)
    {
        MinWorkers = min;
        MaxWorkers = max;
        WorkerDef = workerDef;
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
