using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts buildings in the village without the player: each definition given becomes known and is
/// built at once on a random terrain that takes it (used to set up what an event needs).
/// </summary>
public class ResearchRandomizer : MonoBehaviour
{
    public void RandomlyBuildAll(List<BuildingDefinition> definitions)
    {
        for (int i = 0; i < definitions.Count; i++)
        {
            RandomlyBuild(definitions[i]);
        }
    }

    public Building RandomlyBuild(BuildingDefinition definition)
    {
        if (definition == null) return null;
        Game.I.researchHandler.AddKnowledge(definition);

        List<MapTerrain> candidates = new List<MapTerrain>();
        List<MapTerrain> terrains = Game.I.mapController.GetAllInnerTerrains();
        for (int i = 0; i < terrains.Count; i++)
        {
            MapTerrain terrain = terrains[i];
            if (!terrain.HasNonTaskBuilding() && terrain.IsDefBuildableOn(definition))
            {
                candidates.Add(terrain);
            }
        }
        if (candidates.Count == 0)
        {
            Debug.LogWarning($"No terrain to build {definition.name} on.");
            return null;
        }

        MapTerrain chosen = candidates[Random.Range(0, candidates.Count)];
        Building building = Game.I.buildingsHandler.CreateBuilding(definition, chosen);
        building.StartConstructionOn(chosen);
        building.InstantConstruction();
        return building;
    }
}
