/*
 * Builds a strip of animated water tiles as children of this object and recolors the sea.
 * SetSeaColor tints the generated tiles, the ColorizedTile of every map terrain whose definition
 * is the sea or lake definition, and the sea panel. RestoreSeaColor and ApplyFrom both go through
 * SetSeaColor, which needs Game.I.mapController to be ready.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs this component's Unity event methods before scripts at the default order.
/// </summary>
[DefaultExecutionOrder(-2000)]
public class SeaCreator : MonoSingleton<SeaCreator>
{
    public int framesPerSecond = 2;
    public float jFactor = 1f;
    public float iFactor = 0.5f;

    public GameObject waterTileGoV1;
    public GameObject waterTileGoV2;

    public int nRows;
    public ColoredPanel seaPanel;
    public TerrainDefinition seaTerrainDef;
    public TerrainDefinition lakeTerrainDef;

    public void CreateTiles_FakeGrid()
    {
        // The Grid's cell size, 1.0625 by 0.78125 units, over a 10-column grid.
        CreateTiles(10, Grid.CELL_SIZE_X, Grid.CELL_SIZE_Y);
    }

    /// <summary>
    /// Columns run from -(grid_size/2 + 6) up to grid_size/2 + 5, so grid_size 10 gives 22 columns
    /// from -11 to 10. Each column is nRows tall, and the last row uses the second prefab.
    /// </summary>
    private void CreateTiles(int grid_size, float cell_size_x, float cell_size_y)
    {
        int NColsPerQuadrant;
        
        // Going backwards keeps the indices still to visit valid as children are removed.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        NColsPerQuadrant = 6;

        for (int i = -NColsPerQuadrant - (grid_size / 2); i < (grid_size / 2) + NColsPerQuadrant; i++)
        {
            for (int j = 0; j < nRows; j++)
            {
                var prefab = waterTileGoV1;

                if (j == nRows - 1)
                {
                    prefab = waterTileGoV2;
                }

                var go = Instantiate(prefab);

                // No start delay and one shared frame rate keep all tiles flipping frames
                // together.
                var animations = go.GetComponentsInChildren<SpriteSwapAnimation>();

                foreach (var anim in animations)
                {
                    anim.frameStartDelay = 0;
                    anim.framesPerSecond = framesPerSecond;
                }

                // Row j sits at y = -(j + 0.5) * cell_size_y, so row 0 is at -0.5 and row 1 at
                // -1.5 cell heights.
                Vector3 pos;
                pos.x = i * cell_size_x;
                pos.z = -1;
                pos.y = (-j) * cell_size_y - cell_size_y / 2f; //recenter the tile in the middle bewteen 2 rows
                
                go.transform.parent = transform;
                go.transform.localPosition = pos;
            }
        }
    }

    public void RestoreSeaColor()
    {
        SetSeaColor(seaTerrainDef.baseColor, seaTerrainDef.detailColor, true);
    }
    
    public void SetSeaColor(Color baseColor, Color waveColor, bool restore = false)
    {
        foreach (ColorizedTile tile in GetComponentsInChildren<ColorizedTile>())
        {
            tile.SetColor(baseColor);
            tile.SetColor(waveColor, 1, true);

            tile.SetActive(false);
        }

        IEnumerable<MapTerrain> seaTerrains =
            Game.I.mapController.GetAllInnerTerrains()
                .Where(delegate(MapTerrain t) { return (t.Definition == seaTerrainDef); });

        foreach (MapTerrain t in seaTerrains)
        {
            ColorizedTile tile = t.GetComponentInChildren<ColorizedTile>();

            // A terrain without a ColorizedTile is logged and skipped.
            if (tile == null)
            {
                Debug.LogError("NO COLORIZED TILE FOUND");
                continue;
            }

            // With restore true, the sea definition's own colors win over the arguments.
            tile.SetColor((restore) ? seaTerrainDef.baseColor : baseColor);
            tile.SetColor((restore) ? seaTerrainDef.detailColor : waveColor, 1, true);
        }
        
        seaTerrains = Game.I.mapController.GetAllInnerTerrains()
            .Where(delegate(MapTerrain t) { return (t.Definition == lakeTerrainDef); });

        foreach (MapTerrain t in seaTerrains)
        {
            ColorizedTile tile = t.GetComponentInChildren<ColorizedTile>();

            if (tile == null)
            {
                Debug.LogError("NO COLORIZED TILE FOUND");
                continue;
            }

            tile.SetColor((restore) ? lakeTerrainDef.baseColor : waveColor);
            tile.SetColor((restore) ? lakeTerrainDef.detailColor : waveColor, 1, true);
        }

        // The panel takes baseColor in both modes.
        seaPanel.SetColor(baseColor);
    }

    public void ApplyFrom(TerrainDefinition def)
    {
        SetSeaColor(def.baseColor, def.detailColor);
    }
}
