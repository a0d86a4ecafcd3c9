using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// The choice of a building to build, opened by its button on the village's HUD: the known
/// buildings (tasks and the elder's home aside), a page at a time, each with its build cost; one
/// the village cannot pay for cannot be selected. The one selected and confirmed goes to the
/// BuildingPlacementHandler, where the player picks its terrain; a hint tells how while the
/// position is chosen.
/// </summary>
public class BuildingSelectionUI : GenericSelectionUI
{
    public ActionButton openBtn;
    public TextUI placementHint;

    private readonly List<BuildingDefinition> definitions = new List<BuildingDefinition>();

    /// <summary>
    /// The page list and its buttons are wired; the button on the HUD opens the choice.
    /// </summary>
    public void InitialiseSelection()
    {
        // The options' buttons are found only while the list is active; the panel starts hidden.
        bool wasActive = gameObject.activeSelf;
        gameObject.SetActive(true);
        Initialise();
        gameObject.SetActive(wasActive);
        openBtn.action = OpenSelection;
        placementHint.gameObject.SetActive(false);
        Game.I.BuildingPlacementHandler.onPlacingChanged += RefreshPlacementHint;
    }

    /// <summary>
    /// Opens the choice with the buildings known today; nothing is selected yet.
    /// </summary>
    public void OpenSelection()
    {
        if (!Game.I.CanAct())
        {
            return;
        }
        Game.I.BuildingPlacementHandler.CancelPlacement();
        definitions.Clear();
        definitions.AddRange(Game.I.researchHandler.GetKnownBuildings()
            .Where(d => !d.IsTask() && !d.isElderHome)
            .OrderBy(d => d.ID));
        pager.Set(definitions.Count, OptionsUIs.Length);
        selectedOptionIndex = -1;
        Game.I.buildingInfo.Hide();
        Open();
    }

    protected override void Init(RectTransform optionUi)
    {
    }

    /// <summary>
    /// The option's button takes the building's name, so the player picks it by that name; its
    /// text shows the name and the cost, and marks the selected one.
    /// </summary>
    protected override void DrawOption(int iUI, int iInstance, bool canBeSelected)
    {
        BuildingDefinition def = definitions[iInstance];
        ActionButton button = SelectionButtons[iUI];
        button.gameObject.name = def.name;
        string cost = def.buildCost.Count == 0
            ? LocalizationEngine.GetText("ui_build_free")
            : string.Join(", ", def.buildCost.Select(r => $"{r.type.GetPrettyName(true)} {r.current}"));
        string text = $"{def.GetPrettyName(true)} ({cost})";
        if (!canBeSelected)
        {
            text += " - " + LocalizationEngine.GetText("ui_build_cannot_pay");
        }
        else if (iInstance == selectedOptionIndex)
        {
            text = "> " + text;
            Game.I.buildingInfo.Show(def);
        }
        button.GetComponent<TextUI>().Text = text;
    }

    protected override bool CanBeShown(int iInstance)
    {
        return definitions[iInstance] != null;
    }

    /// <summary>
    /// A building is selectable when the village can pay for it (or plans may wait for resources).
    /// </summary>
    protected override bool CanBeSelected(int iInstance)
    {
        BuildingDefinition def = definitions[iInstance];
        return GConfig.I.canPlanWithoutResources || TConfig.I.CheatNoBuildingCosts
            || Game.I.resourcesHandler.CheckCanPayCost(def.buildCost, false);
    }

    /// <summary>
    /// The selected building is placed next: the player picks its terrain.
    /// </summary>
    protected override void OnConfirm()
    {
        Game.I.buildingInfo.Hide();
        if (selectedOptionIndex < 0 || selectedOptionIndex >= definitions.Count)
        {
            return;
        }
        Game.I.BuildingPlacementHandler.StartPlacing(definitions[selectedOptionIndex]);
    }

    /// <summary>
    /// While a position is chosen, the hint names the building and how to place it.
    /// </summary>
    private void RefreshPlacementHint()
    {
        BuildingPlacementHandler placement = Game.I.BuildingPlacementHandler;
        bool choosing = placement.IsChoosingPosition() && placement.CurrentDefinition != null;
        if (choosing)
        {
            placementHint.Text = LocalizationEngine.GetText("ui_build_choose_terrain", placement.CurrentDefinition.GetPrettyName(true));
        }
        placementHint.gameObject.SetActive(choosing);
    }
}
