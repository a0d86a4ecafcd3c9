using UnityEngine;

/// <summary>
/// A kind of map tile (grass, forest, sea...), with its colours and its terrain traits.
/// </summary>
public class TerrainDefinition : GameElementDefinition
{
    [Header("Terrain")]
    public TerrainTrait[] traits = new TerrainTrait[0];
    public Color baseColor = Color.white;
    public Color detailColor = Color.white;
    [Tooltip("Terrain of the ring of tiles outside the village.")]
    public bool outer;
    public bool walkable = true;
    public bool isWater;
    public bool buildable = true;

    public override GameDefinitionType DefType => GameDefinitionType.TerrainDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;
}
