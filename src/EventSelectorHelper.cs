using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The selection steps the event selectors share: how many targets a selector takes and which
/// (preferring the ones that attract the event), chains of neighbouring targets, cells on the
/// grid, and the passages between cells, terrains and buildings.
/// </summary>
public static class EventSelectorHelper
{
    /// <summary>
    /// How many of the candidates the selector takes: all of them, its share (percent), or its
    /// number, at the threat of its event; never more than there are.
    /// </summary>
    public static int NumberToSelect(int nCandidates, EventSelector selector)
    {
        if (selector.select_all)
            return nCandidates;

        int threat = selector.SelectionThreat;
        int n;
        if (selector.IsPercentBased)
            n = Mathf.CeilToInt(nCandidates * selector.ActualSelectionPercent(threat, true));
        else
            n = selector.ActualSelectionN(threat);

        return Mathf.Clamp(n, 0, nCandidates);
    }

    /// <summary>
    /// Takes the selector's number of candidates at random, first from priority (attracting),
    /// then priority2, then priority3 (repelling), then the rest; the priorities count only for
    /// the candidates they share with the list.
    /// </summary>
    public static List<T> SelectNumber<T>(List<T> candidates, EventSelector selector,
        List<T> priority = null, List<T> priority2 = null, List<T> priority3 = null)
    {
        if (candidates == null) return new List<T>();
        return SelectFromGroups(candidates, NumberToSelect(candidates.Count, selector), priority, priority2, priority3);
    }

    /// <summary>
    /// Takes a fixed number of candidates at random.
    /// </summary>
    public static List<T> SelectNumber<T>(List<T> candidates, EventSelector selector, int number)
    {
        if (candidates == null) return new List<T>();
        int n = selector.select_all ? candidates.Count : Mathf.Clamp(number, 0, candidates.Count);
        return SelectFromGroups<T>(candidates, n, null, null, null);
    }

    /// <summary>
    /// The plain random selection of the selector's number.
    /// </summary>
    public static List<T> SelectNumberGeneric<T>(List<T> candidates, EventSelector selector)
    {
        return SelectNumber(candidates, selector);
    }

    private static List<T> SelectFromGroups<T>(List<T> candidates, int n, List<T> p1, List<T> p2, List<T> p3)
    {
        List<T> rest = new List<T>(candidates);
        List<T> selected = new List<T>();

        List<T>[] groups = { p1, p2, p3 };
        foreach (var group in groups)
        {
            if (group == null || selected.Count >= n) continue;
            List<T> inGroup = rest.FindAll(group.Contains);
            TakeRandom(inGroup, rest, selected, n);
        }

        TakeRandom(new List<T>(rest), rest, selected, n);
        return selected;
    }

    private static void TakeRandom<T>(List<T> from, List<T> rest, List<T> selected, int n)
    {
        while (selected.Count < n && from.Count > 0)
        {
            int index = from.Count == 1 ? 0 : CRandom.I.IntControlled(0, from.Count);
            T chosen = from[index];
            from.RemoveAt(index);
            rest.Remove(chosen);
            selected.Add(chosen);
        }
    }

    /// <summary>
    /// Takes nStart candidates at random, then grows the selection through neighbouring cells
    /// (on gives a target's cell, selected the target on a cell) until the selector's number is
    /// reached or no neighbour is left.
    /// </summary>
    public static List<T> SelectChained<T>(int nStart, List<T> candidates, EventSelector chainingOptions,
        Func<T, Cell> on, Func<Cell, T> selected) where T : class
    {
        List<T> chosen = SelectNumber(candidates, chainingOptions, nStart);
        int wanted = chainingOptions.select_all ? int.MaxValue : Mathf.Max(nStart, chainingOptions.ActualSelectionN(chainingOptions.SelectionThreat));

        List<Cell> neighbours = new List<Cell>();
        int index = 0;
        while (chosen.Count < wanted && index < chosen.Count)
        {
            Cell from = on(chosen[index]);
            index++;
            if (from == null) continue;

            Game.I.grid.GetNeighbours(neighbours, from, 1, 1, false, false);
            for (int i = 0; i < neighbours.Count && chosen.Count < wanted; i++)
            {
                T next = selected(neighbours[i]);
                if (next != null && !chosen.Contains(next))
                    chosen.Add(next);
            }
        }

        return chosen;
    }

    /// <summary>
    /// The cells within radius of a cell, the cell included.
    /// </summary>
    public static List<Cell> SelectAroundCell(Cell cell, int radius)
    {
        if (cell == null) return new List<Cell>();
        return Game.I.grid.GetNeighboursNewList(cell, radius, 0, false, true);
    }

    /// <summary>
    /// Cells of the grid: a band along a side (direction: the side's cells from start to end,
    /// radius deep), whole rows or columns from start to end, or the cells around the cell
    /// (start, end) within radius.
    /// </summary>
    public static List<Cell> SelectOnGrid(GridSelectorType type, int start, int end, int radius, Direction direction)
    {
        Grid grid = Game.I.grid;
        List<Cell> cells = new List<Cell>();
        int depth = Mathf.Max(1, radius);

        switch (type)
        {
            case GridSelectorType.rows:
                cells.AddRange(grid.GetCellRows(start, end));
                break;
            case GridSelectorType.columns:
                cells.AddRange(grid.GetCellColumns(start, end));
                break;
            case GridSelectorType.around:
                Cell centre = grid.GetCellAt(start, end);
                if (centre != null)
                    cells.AddRange(grid.GetNeighboursNewList(centre, radius, 0, false, true));
                break;
            case GridSelectorType.direction:
                if (end < start) break;
                switch (direction)
                {
                    case Direction.W:
                        cells.AddRange(grid.GetCellsFromTo(0, Mathf.Min(depth, grid.gridSizeX) - 1, start, Mathf.Min(end, grid.gridSizeY - 1)));
                        break;
                    case Direction.E:
                        cells.AddRange(grid.GetCellsFromTo(Mathf.Max(0, grid.gridSizeX - depth), grid.gridSizeX - 1, start, Mathf.Min(end, grid.gridSizeY - 1)));
                        break;
                    case Direction.S:
                        cells.AddRange(grid.GetCellsFromTo(start, Mathf.Min(end, grid.gridSizeX - 1), 0, Mathf.Min(depth, grid.gridSizeY) - 1));
                        break;
                    case Direction.N:
                        cells.AddRange(grid.GetCellsFromTo(start, Mathf.Min(end, grid.gridSizeX - 1), Mathf.Max(0, grid.gridSizeY - depth), grid.gridSizeY - 1));
                        break;
                }
                break;
        }

        cells.RemoveAll(c => c == null);
        return cells;
    }

    /// <summary>
    /// The buildings standing on the cells, each once.
    /// </summary>
    public static List<Building> CellsToBuildings(List<Cell> cells)
    {
        List<Building> buildings = new List<Building>();
        if (cells == null) return buildings;

        for (int i = 0; i < cells.Count; i++)
        {
            Building b = Game.I.mapController.GetBuildingAt(cells[i].i, cells[i].j);
            if (b != null && !buildings.Contains(b))
                buildings.Add(b);
        }
        return buildings;
    }

    public static Cell TerrainToCell(MapTerrain terrain)
    {
        return terrain != null ? terrain.cell : null;
    }

    public static MapTerrain CellToTerrain(Cell cell)
    {
        return cell != null ? Game.I.mapController.GetTerrain(cell) : null;
    }

    /// <summary>
    /// Grid distance from the building to the nearest inner terrain matching the filters
    /// (int.MaxValue when none does).
    /// </summary>
    public static int GetMinimumDistanceFromTerrains(Building building, TerrainSelectionFilters filters)
    {
        Cell from = building.Terrain.cell;
        List<MapTerrain> terrains = filters.ApplyFilters(Game.I.mapController.GetAllInnerTerrains());
        int min = int.MaxValue;
        for (int i = 0; i < terrains.Count; i++)
        {
            if (terrains[i] == null || terrains[i].cell == null) continue;
            min = Mathf.Min(min, Game.I.grid.Norm1Distance(from, terrains[i].cell));
        }
        return min;
    }

    /// <summary>
    /// Grid distance from the building to the nearest other building matching the filters
    /// (int.MaxValue when none does).
    /// </summary>
    public static int GetMinimumDistanceFromBuilding(Building building, BuildingSelectionFilters filters)
    {
        Cell from = building.Terrain.cell;
        List<Building> others = filters.ApplyFilters(Game.I.buildingsHandler.AllBuildings());
        int min = int.MaxValue;
        for (int i = 0; i < others.Count; i++)
        {
            if (others[i] == null || others[i] == building) continue;
            min = Mathf.Min(min, Game.I.grid.Norm1Distance(from, others[i].Terrain.cell));
        }
        return min;
    }
}
