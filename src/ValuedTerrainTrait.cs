using UnityEngine;

/// <summary>
/// A type of terrain trait that has a value with a label showing next to it when selecting a zone in the game.
/// </summary>
public class ValuedTerrainTrait : TerrainTrait
{
    [Header("Valued Terrain Trait")]
    public int StartCap = 10;
    public TerrainDefinition TransformingOnDepletion;
    public bool UnbuildOnDepletion;

    public override float CustomShownValue
    {
        get
        {
            // Shows the cap of the cached terrain, or 0 when no terrain is cached.
            return MapTerrain.cachedTerrain != null ? MapTerrain.cachedTerrain.Cap : 0;
        }
    }

    public void OnDepletion(MapTerrain terrain)
    {
        // Transformation runs before ruining, so the building is ruined on the already transformed
        // terrain.
        if (TransformingOnDepletion != null)
        {
            terrain.SetTerrainDefinition(TransformingOnDepletion,false);
        }
        if (UnbuildOnDepletion)
        {
            terrain.RuinBuilding();
        }
    }
}
