using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The side menu of a building's actions: a button for each action the building offers now (train
/// a profession, cure a villager's or the building's state, repair, clear, dismantle...), opened by
/// the player's side action on the building. A button on the action under way rolls it back. It
/// starts hidden, and hides as the day ends or the story is left.
/// </summary>
public class BuildingActionMenu : MonoBehaviour, IClearable
{
    public ActionButton buttonTemplate;
    public ActionButton closeButton;

    private Building building;
    private readonly List<ActionButton> buttons = new List<ActionButton>();

    private void Awake()
    {
        closeButton.action = Hide;
        Game.I.onStartPhaseEndTurn += Hide;
        gameObject.SetActive(false);
    }

    public void Clear()
    {
        Hide();
    }

    public void ShowFor(Building b)
    {
        building = b;
        for (int i = 0; i < buttons.Count; i++)
        {
            Destroy(buttons[i].gameObject);
        }
        buttons.Clear();
        foreach (var def in ActionDefinition.All)
        {
            // Building, planting and tasks come from a click on the building itself.
            if (ActionUtils.IsBuildAction(def.action) || def.action == WorkAction.Task)
            {
                continue;
            }
            if (def.action == WorkAction.CureCSS)
            {
                foreach (var css in DefinitionsHelper.GetAllDefinitions<CreatureSpecialStateDefinition>())
                {
                    if (b.HasSomeFreePipNeedingCure(css))
                    {
                        AddButton(def, css.ID, def.name + "_" + css.name, def.GetPrettyName() + ": " + css.GetPrettyName());
                    }
                }
                continue;
            }
            if (b.ActionLogicFor(def.action).SupportsAction(false))
            {
                AddButton(def, 0, def.name, def.GetPrettyName());
            }
        }
        gameObject.SetActive(true);
    }

    private void AddButton(ActionDefinition def, int param, string buttonName, string label)
    {
        ActionButton button = Instantiate(buttonTemplate, buttonTemplate.transform.parent);
        button.name = buttonName;
        button.GetComponentInChildren<TextUI>(true).Text = label;
        button.action = () => Perform(def.action, param);
        button.gameObject.SetActive(true);
        buttons.Add(button);
    }

    private void Perform(WorkAction action, int param)
    {
        if (building.ActionChoice.action == action)
        {
            if (building.TryRollbackCurrentAction(true))
            {
                Hide();
            }
            return;
        }
        if (building.ActionLogicFor(action, param).TryPerform(true))
        {
            Hide();
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
