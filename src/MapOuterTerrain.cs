using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A side of the ring outside the village (north, east, south or west): one terrain for the whole
/// side, and the structures standing out there. Nothing is ever built on it.
/// </summary>
public class MapOuterTerrain : MonoBehaviour, ITerrainSelectable
{
    public List<OutStructure> outStructures = new List<OutStructure>();

    private TerrainDefinition definition;

    public TerrainDefinition Definition
    {
        get { return definition; }
    }

    public void Initialise(Direction side, Cell cell, TerrainDefinition definition)
    {
        this.definition = definition;
        name = $"Outer_{side}_{(definition != null ? definition.name : "none")}";
    }

    public bool IsFree
    {
        get { return true; }
    }

    public bool HasDefinition(TerrainDefinition def)
    {
        return def != null && definition != null && (def == definition || def.ID == definition.ID);
    }

    public bool HasTrait(TerrainTrait trait)
    {
        return trait != null && definition != null && definition.HasTrait(trait);
    }

    /// <summary>
    /// Every trait of the side's terrain lets it produce.
    /// </summary>
    public bool CanProduce()
    {
        if (definition == null)
        {
            return false;
        }
        List<ParameterizedTrait> traits = definition.AllTraits.r;
        for (int i = 0; i < traits.Count; i++)
        {
            if (traits[i].trait is TerrainTrait terrainTrait && !terrainTrait.CanProduce())
            {
                return false;
            }
        }
        return true;
    }
}
