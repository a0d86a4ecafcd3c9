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

    bool HasAnyDefinition(TerrainDefinition[] definitions);

    bool HasTrait(TerrainTrait trait);

    bool HasAnyTrait(TerrainTrait[] traits);
}
