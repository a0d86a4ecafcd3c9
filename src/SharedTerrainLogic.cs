using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Terrain rules shared by the affinity traits.
/// </summary>
public static class SharedTerrainLogic
{
    /// <summary>
    /// The extraction bonus a terrain gives a building for resType: 0 passed through the
    /// terrain's traits (bounties add to it, barren terrains zero it), kept between 0 and
    /// GConfig.maxParametricBonus. Terrains outside the map give none.
    /// </summary>
    public static float GetParametricBonus(ITerrainSelectable terrain, BuildingDefinition buildingDefinition, ResourceType resType)
    {
        MapTerrain mapTerrain = terrain as MapTerrain;
        if (mapTerrain == null || mapTerrain.Definition == null)
        {
            return 0;
        }

        float value = 0;
        List<ParameterizedTrait> traits = mapTerrain.Definition.AllTraits.r;
        for (int i = 0; i < traits.Count; i++)
        {
            traits[i].FilterResourceMaxParametricBonus(buildingDefinition, resType, ref value);
        }

        return Mathf.Clamp(value, 0, GConfig.I.maxParametricBonus);
    }
}
