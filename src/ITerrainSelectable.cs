using System.Linq;
/// <summary>
/// A terrain that selections and traits can look at: a tile of the village (MapTerrain) or a side
/// of the ring outside it (MapOuterTerrain).
/// </summary>
public interface ITerrainSelectable
{
    TerrainDefinition Definition { get; }

    /// <summary>
    /// Nothing is built on it.
    /// </summary>
    bool IsFree { get; }

    bool HasDefinition(TerrainDefinition definition);

    bool HasTrait(TerrainTrait trait);
}

public static class TerrainSelectableExtensions
{
    public static bool HasAnyDefinition(this ITerrainSelectable terrain, TerrainDefinition[] definitions)
    {
        return definitions != null && definitions.Any(terrain.HasDefinition);
    }

    public static bool HasAnyTrait(this ITerrainSelectable terrain, TerrainTrait[] traits)
    {
        return traits != null && traits.Any(terrain.HasTrait);
    }
}
