/*
 * Base for event selectors that target map terrain. It reports the terrain definition type and,
 * when centerFxOnTargets is set, places global effects at midPosition instead of the base
 * position.
 */
using UnityEngine;

public abstract class TerrainEventSelector : EventSelector<MapTerrain>
{
    [Header("Visuals")]
    public bool centerFxOnTargets;

    [HideInInspector]
    public Vector3 midPosition;

    public TerrainSelectionFilters terrainSelectionFilters = new TerrainSelectionFilters();

    public override GameDefinitionType DefinitionType => GameDefinitionType.TerrainDefinition;
    public override Vector3 GetGlobalFxPosition()
    {
        if (!centerFxOnTargets) return base.GetGlobalFxPosition();
        return midPosition;
    }

}
