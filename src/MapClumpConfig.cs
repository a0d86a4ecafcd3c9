using System;
using UnityEngine;

/// <summary>
/// A kind of clump the map generation scatters (MapConfig.clumps): between minClumps and
/// maxClumps patches of terrainDef, each of minSize to maxSize tiles (plus
/// GConfig.terrainAddedClumpSize), growing over the tiles of the onlyOn terrains (any land tile
/// when empty), jumpRange tiles at a time.
/// </summary>
[Serializable]
public class MapClumpConfig
{
    public TerrainDefinition terrainDef;

    public int minClumps = 1;

    public int maxClumps = 1;

    public int minSize = 1;

    public int maxSize = 3;

    public int jumpRange = 1;

    public TerrainDefinition[] onlyOn = new TerrainDefinition[0];

    public bool CanGrowOn(TerrainDefinition def)
    {
        if (onlyOn == null || onlyOn.Length == 0)
        {
            return def == null || (!def.outer && !def.isWater);
        }
        if (def == null)
        {
            return false;
        }
        for (int i = 0; i < onlyOn.Length; i++)
        {
            if (onlyOn[i] != null && (onlyOn[i] == def || onlyOn[i].ID == def.ID))
            {
                return true;
            }
        }
        return false;
    }
}
