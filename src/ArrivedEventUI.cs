using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The panel of an event that just arrived: its name, effects and details, shown with a short
/// or a strong animation until the player closes it.
/// </summary>
public class ArrivedEventUI : GameUIElement, IPointerClickHandler
{
    public TextUI titleUI;
    public TextUI descriptionUI;
    public EffectRecapUI effectRecapUI;
    public float easyTime = 0.3f;
    public float strongTime = 0.8f;

    public void SetEvent(EventDefinition ev, EventLogic logic)
    {
        if (ev == null) return;

        name = "ArrivedEvent_" + ev.name;
        if (titleUI != null) titleUI.Text = ev.GetPrettyName();
        if (descriptionUI != null) descriptionUI.Text = ev.GetDescription();
        if (effectRecapUI != null)
        {
            if (logic != null) effectRecapUI.SetEffectsFromEventLogic(logic, true);
            else effectRecapUI.SetEffectsFromEvent(ev, false);
        }
    }

    /// <summary>
    /// Shows the panel briefly; when passing turns without waits the panel closes by itself.
    /// </summary>
    public IEnumerator AnimateRoutineEasy()
    {
        if (TConfig.I.SuperFastPassTurn_RemoveWaits)
        {
            Close();
            yield break;
        }
        yield return new WaitForSeconds(easyTime);
    }

    public IEnumerator AnimateRoutineStrong()
    {
        if (TConfig.I.SuperFastPassTurn_RemoveWaits)
        {
            Close();
            yield break;
        }
        yield return new WaitForSeconds(strongTime);
    }

    /// <summary>
    /// The player closes the panel (its close button, or a click on it).
    /// </summary>
    public void Close()
    {
        this.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Close();
    }
}
