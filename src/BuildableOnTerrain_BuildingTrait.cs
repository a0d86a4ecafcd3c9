using UnityEngine;

/// <summary>
/// Where a building can be built: terrains matching the filters, or any terrain that Task (a
/// pavement task) can prepare for it.
/// </summary>
public class BuildableOnTerrain_BuildingTrait : BuildingTrait
{
    public TerrainSelectionFilters terrainFilters;
    [Tooltip("Task applied to a terrain that does not match, to make it buildable (pavement).")]
    public BuildingDefinition Task;

    public override string EffectName => "buildableon";

    public override bool VisualizedOnTerrain => false;

    protected override string TargetName(int[] pars)
    {
        return terrainFilters.GetPrettyName(false);
    }

    /// <summary>
    /// The terrain itself suits the building, without any pavement.
    /// </summary>
    public bool CanBuildOn_IgnorePavements(MapTerrain terrain)
    {
        if (terrain == null) return false;
        if (terrainFilters == null) return true;
        return terrainFilters.MatchesFilters(terrain);
    }

    public bool CanBuildOn(MapTerrain terrain)
    {
        if (terrain == null) return false;
        return CanBuildOn_IgnorePavements(terrain) || Task != null;
    }
}
