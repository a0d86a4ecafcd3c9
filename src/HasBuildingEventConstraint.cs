/*
 * Passes when at least minNumber activable buildings survive buildingFilters. When it fails, it
 * builds a readable error from the filter's name. For test setup it can build every definition the
 * filter is limited to, and its icon, text and tooltip describe the filter.
 */
using System.Linq;
using Cat.Localization;
using UnityEngine;

public class HasBuildingEventConstraint : EventConstraint
{
    public int minNumber = 1;
    public BuildingSelectionFilters buildingFilters;
    /// <summary>
    /// List handed to ApplyFilters on every check; the count of the returned list is compared with
    /// minNumber.
    /// </summary>
    private System.Collections.Generic.List<Building> cache = new System.Collections.Generic.List<Building>();

    public override bool TestAddConstraints()
    {
        // Random building happens only when the filter names specific definitions; the method
        // reports success either way.
        if(buildingFilters.onlyOfDefinitions.Length != 0)
            Game.I.researchRandomizer.RandomlyBuildAll(buildingFilters.onlyOfDefinitions.ToList());
        return true;
    }
    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        // Without a game instance the constraint passes by default.
        if (Game.I ==null)
            return true;
        var result = this.buildingFilters.ApplyFilters(Game.I.buildingsHandler.ActivableBuildings(), cache).Count >= minNumber;
        // Building the error text is guarded, so a failing GetPrettyName is logged with this
        // asset's name instead of escaping, and the result is still returned.
        try {
            if (!result)
                errorStr = "Not enough buildings with filter " + buildingFilters.GetPrettyName(false, false);
        }
        catch (System.Exception ex) {
            Debug.LogError(string.Format("{0} -- {1}", name, ex));
        }
        return result;
    }
    public override Sprite Sprite
    {
        get
        {
            return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.BuildingDefinition);
        }
    }
    public override string Text
    {
        get
        {
            return LocalizationEngine.GetText("constraint_building", buildingFilters.GetPrettyName(false, false));
        }
    }
    public override string TooltipText
    {
        get
        {
            return LocalizationEngine.GetText("tp_constraint_building", buildingFilters.GetPrettyName(false, false));
        }
    }
}
