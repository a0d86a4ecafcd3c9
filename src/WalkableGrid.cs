using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where walkers can go in the village: a waypoint at the centre of every tile, and whether a
/// position can be walked on (its terrain) and seen (no standing building covers it).
/// </summary>
public class WalkableGrid : MonoBehaviour
{
    private readonly Dictionary<Cell, Waypoint> waypoints = new Dictionary<Cell, Waypoint>();

    private readonly List<Waypoint> candidates = new List<Waypoint>();

    /// <summary>
    /// The waypoint of a tile, kept as long as the grid keeps its cells.
    /// </summary>
    private Waypoint GetWaypoint(Cell cell)
    {
        Waypoint w;
        if (!waypoints.TryGetValue(cell, out w))
        {
            w = new Waypoint(Game.I.WorldPos + new Vector3(cell.pos.x, cell.pos.y, 0f), cell);
            waypoints[cell] = w;
        }
        else
        {
            // The village may have moved in the world since.
            w.pos = Game.I.WorldPos + new Vector3(cell.pos.x, cell.pos.y, 0f);
        }
        return w;
    }

    private Cell[] Cells()
    {
        Cell[] cells = Game.I.grid.GetAllCellsArray();
        if (waypoints.Count > 0 && cells.Length > 0 && !waypoints.ContainsKey(cells[0]))
        {
            // The grid was made again: its old cells are gone.
            waypoints.Clear();
        }
        return cells;
    }

    /// <summary>
    /// The waypoint of the walkable tile nearest the world position (null when none is walkable).
    /// </summary>
    public Waypoint GetClosestWaypoint(Vector3 worldPos)
    {
        Cell[] cells = Cells();
        Waypoint best = null;
        float bestSqr = float.MaxValue;
        for (int k = 0; k < cells.Length; k++)
        {
            if (!Game.I.mapController.TerrainIsWalkableAt(cells[k], false))
            {
                continue;
            }
            Waypoint w = GetWaypoint(cells[k]);
            Vector2 delta = w.pos - worldPos;
            if (delta.sqrMagnitude < bestSqr)
            {
                bestSqr = delta.sqrMagnitude;
                best = w;
            }
        }
        return best;
    }

    /// <summary>
    /// The waypoint of a random walkable tile (a cosmetic roll); with considerBuildings the tiles
    /// covered by a standing building are left out.
    /// </summary>
    public Waypoint GetRandomWalkableWaypoint(bool considerBuildings)
    {
        Cell[] cells = Cells();
        candidates.Clear();
        for (int k = 0; k < cells.Length; k++)
        {
            if (Game.I.mapController.TerrainIsWalkableAt(cells[k], considerBuildings))
            {
                candidates.Add(GetWaypoint(cells[k]));
            }
        }
        if (candidates.Count == 0)
        {
            return null;
        }
        return candidates[CRandom.I.IntCosmetic(candidates.Count)];
    }

    /// <summary>
    /// The village position is on a tile whose terrain can be walked on.
    /// </summary>
    public bool CanWalkAtPos(Vector3 villagePos)
    {
        Cell cell = Game.I.grid.PosToCell(villagePos);
        return cell != null && Game.I.mapController.TerrainIsWalkableAt(cell, false);
    }

    /// <summary>
    /// A walker at the village position would be seen: it is on the grid and no standing building
    /// covers the tile.
    /// </summary>
    public bool CanSeePos(Vector3 villagePos)
    {
        Cell cell = Game.I.grid.PosToCell(villagePos);
        return cell != null && Game.I.mapController.TerrainIsWalkableAt(cell, true);
    }
}
