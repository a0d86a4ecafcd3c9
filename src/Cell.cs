using UnityEngine;

/// <summary>
/// A square of the village grid: its indices (i column, j row), the position of its centre in
/// village space, and a cache index unique on the grid (Grid's distance caches key on it). The
/// outer cells are placeholders for the four sides beyond the grid (isOuter), one per side.
/// </summary>
public class Cell
{
    public int i;

    public int j;

    public Vector2 pos;

    public bool isOuter;

    public int cacheIndex;

    /// <summary>
    /// The terrain standing on the cell, when the one who makes the cell knows it.
    /// </summary>
    public MapTerrain terrain;

    public Cell(int i, int j, float x, float y, MapTerrain terrain = null)
    {
        this.i = i;
        this.j = j;
        pos = new Vector2(x, y);
        this.terrain = terrain;
        // Row by row; Grid.Create sets StaticGridSizeX before it makes the cells, so the index is
        // unique on the grid (and below 10000 for grids up to 100 by 100).
        cacheIndex = j * Mathf.Max(1, Grid.StaticGridSizeX) + i;
    }

    /// <summary>
    /// The same square, whichever object stands for it.
    /// </summary>
    public bool Match(Cell other)
    {
        if (other == null)
        {
            return false;
        }
        return i == other.i && j == other.j && isOuter == other.isOuter;
    }

    public override string ToString()
    {
        return isOuter ? $"Outer({i})" : $"({i},{j})";
    }
}
