using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The elder chosen in the new game menu: portrait and name. A click chooses the next elder that is
/// unlocked.
/// </summary>
public class UIElderSelectionItem : MonoBehaviour, IPointerClickHandler
{
    public Image iconUI;
    public TextUI nameUI;

    public ElderDefinition ElderDef { get; private set; }

    public void SetElderDef(ElderDefinition def)
    {
        ElderDef = def;
        if (iconUI != null)
        {
            iconUI.sprite = def != null ? def.SpecificIcon : null;
        }
        if (nameUI != null)
        {
            nameUI.Text = def != null ? def.GetPrettyName(true) : string.Empty;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        var elders = Game.I.elderDefinitionHandler.GetAllElderDefinitions().LWhere(x => x.IsUnlocked());
        var next = elders[(elders.IndexOf(ElderDef) + 1) % elders.Count];
        Game.I.elderDefinitionHandler.SetCurrentElderDefinition(next);
        NewGameMenu.I.RefreshSelectedElder();
    }
}
