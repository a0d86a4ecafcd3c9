using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* path finder on the grid's cells. The nodes are the cells, the links are those the grid
/// connects (its orthogonal neighbours); diagonal steps can be allowed on top, never cutting a
/// blocked corner. A cell is blocked by the grid's block functions (Grid.BlockFunc_AllowWater or
/// Grid.BlockFunc_NoAllowWater) and when its terrain is lower than the height accepted. While
/// block-function sharing is on, the verdict on each cell is kept from one search to the next.
/// </summary>
public class AstarOnCells : MonoBehaviour
{
    private const float DIAGONAL_COST = 1.41421356f;

    private class Node
    {
        public Cell cell;
        public readonly List<Node> links = new List<Node>(4);
        public readonly HashSet<Node> linkSet = new HashSet<Node>();
        public float g;
        public int visit;
        public int closedVisit;
        public Node parent;
    }

    private readonly Dictionary<long, Node> nodes = new Dictionary<long, Node>();

    private int visitCounter;

    private bool sharingBlockFunc;

    private readonly Dictionary<long, bool> sharedBlocked = new Dictionary<long, bool>();

    private readonly PriorityQueue<Node, float> open = new PriorityQueue<Node, float>();

    public void Initialise()
    {
        nodes.Clear();
        sharedBlocked.Clear();
        visitCounter = 0;
    }

    public void AddItemsAsNodes(Cell[] cells)
    {
        for (int k = 0; k < cells.Length; k++)
        {
            Cell cell = cells[k];
            if (cell == null)
            {
                continue;
            }
            nodes[Key(cell.i, cell.j)] = new Node { cell = cell };
        }
    }

    public void DisconnectAll()
    {
        foreach (var node in nodes.Values)
        {
            node.links.Clear();
            node.linkSet.Clear();
        }
        sharedBlocked.Clear();
    }

    /// <summary>
    /// Links two cells both ways; a cell is never linked to itself.
    /// </summary>
    public void Connect(Cell a, Cell b)
    {
        Node na = GetNode(a);
        Node nb = GetNode(b);
        if (na == null || nb == null || na == nb)
        {
            return;
        }
        if (na.linkSet.Add(nb))
        {
            na.links.Add(nb);
        }
        if (nb.linkSet.Add(na))
        {
            nb.links.Add(na);
        }
    }

    /// <summary>
    /// From now on the blocked state of each cell is computed once and shared by the following
    /// searches, until UnsetBlockFuncSharing.
    /// </summary>
    public void SetBlockFuncSharing()
    {
        sharingBlockFunc = true;
        sharedBlocked.Clear();
    }

    public void UnsetBlockFuncSharing()
    {
        sharingBlockFunc = false;
        sharedBlocked.Clear();
    }

    /// <summary>
    /// Fills path with the shortest way from start to target, both included (just the start when
    /// they are the same cell); path stays empty when the target cannot be reached. With
    /// extendToEscape the start and the target themselves are never blocked, so a walker can leave
    /// a blocked cell (a building) and reach one.
    /// </summary>
    public bool Compute(Cell start, Cell target, List<Cell> path, bool extendToEscape, bool useBlockFunctions,
        bool allowDiagonals, int minHeightAccepted, bool allowWater)
    {
        path.Clear();
        Node startNode = GetNode(start);
        Node targetNode = GetNode(target);
        if (startNode == null || targetNode == null)
        {
            return false;
        }
        if (!extendToEscape && (IsBlocked(startNode, useBlockFunctions, minHeightAccepted, allowWater)
            || IsBlocked(targetNode, useBlockFunctions, minHeightAccepted, allowWater)))
        {
            return false;
        }
        if (startNode == targetNode)
        {
            path.Add(start);
            return true;
        }

        visitCounter++;
        open.Clear();
        startNode.g = 0f;
        startNode.parent = null;
        startNode.visit = visitCounter;
        open.Enqueue(startNode, Heuristic(startNode, targetNode, allowDiagonals));

        List<Node> diagonals = new List<Node>(4);
        while (open.TryDequeue(out Node current, out float _))
        {
            if (current.closedVisit == visitCounter)
            {
                continue;
            }
            current.closedVisit = visitCounter;
            if (current == targetNode)
            {
                BuildPath(current, path);
                return true;
            }

            for (int k = 0; k < current.links.Count; k++)
            {
                Relax(current, current.links[k], 1f, targetNode, useBlockFunctions, minHeightAccepted, allowWater, allowDiagonals);
            }
            if (allowDiagonals)
            {
                GetDiagonals(current, diagonals, useBlockFunctions, minHeightAccepted, allowWater, targetNode);
                for (int k = 0; k < diagonals.Count; k++)
                {
                    Relax(current, diagonals[k], DIAGONAL_COST, targetNode, useBlockFunctions, minHeightAccepted, allowWater, allowDiagonals);
                }
            }
        }
        return false;
    }

    private void Relax(Node current, Node next, float cost, Node targetNode, bool useBlockFunctions, int minHeightAccepted,
        bool allowWater, bool allowDiagonals)
    {
        if (next.closedVisit == visitCounter)
        {
            return;
        }
        if (next != targetNode && IsBlocked(next, useBlockFunctions, minHeightAccepted, allowWater))
        {
            return;
        }
        float g = current.g + cost;
        if (next.visit == visitCounter && g >= next.g)
        {
            return;
        }
        next.visit = visitCounter;
        next.g = g;
        next.parent = current;
        open.Enqueue(next, g + Heuristic(next, targetNode, allowDiagonals));
    }

    /// <summary>
    /// The diagonal neighbours reachable through two free orthogonal links.
    /// </summary>
    private void GetDiagonals(Node current, List<Node> result, bool useBlockFunctions, int minHeightAccepted, bool allowWater,
        Node targetNode)
    {
        result.Clear();
        for (int di = -1; di <= 1; di += 2)
        {
            for (int dj = -1; dj <= 1; dj += 2)
            {
                Node diagonal;
                if (!nodes.TryGetValue(Key(current.cell.i + di, current.cell.j + dj), out diagonal))
                {
                    continue;
                }
                Node side1 = nodes.SafeGet(Key(current.cell.i + di, current.cell.j));
                Node side2 = nodes.SafeGet(Key(current.cell.i, current.cell.j + dj));
                if (side1 == null || side2 == null || !current.linkSet.Contains(side1) || !current.linkSet.Contains(side2)
                    || !side1.linkSet.Contains(diagonal) || !side2.linkSet.Contains(diagonal))
                {
                    continue;
                }
                if ((side1 != targetNode && IsBlocked(side1, useBlockFunctions, minHeightAccepted, allowWater))
                    || (side2 != targetNode && IsBlocked(side2, useBlockFunctions, minHeightAccepted, allowWater)))
                {
                    continue;
                }
                result.Add(diagonal);
            }
        }
    }

    private static float Heuristic(Node a, Node b, bool allowDiagonals)
    {
        int dx = Math.Abs(a.cell.i - b.cell.i);
        int dy = Math.Abs(a.cell.j - b.cell.j);
        if (!allowDiagonals)
        {
            return dx + dy;
        }
        int min = Math.Min(dx, dy);
        int max = Math.Max(dx, dy);
        return (max - min) + min * DIAGONAL_COST;
    }

    private bool IsBlocked(Node node, bool useBlockFunctions, int minHeightAccepted, bool allowWater)
    {
        if (!sharingBlockFunc)
        {
            return ComputeBlocked(node.cell, useBlockFunctions, minHeightAccepted, allowWater);
        }
        long key = (Key(node.cell.i, node.cell.j) << 8) | (uint)(minHeightAccepted & 0x3F) << 2
            | (useBlockFunctions ? 2u : 0u) | (allowWater ? 1u : 0u);
        bool blocked;
        if (!sharedBlocked.TryGetValue(key, out blocked))
        {
            blocked = ComputeBlocked(node.cell, useBlockFunctions, minHeightAccepted, allowWater);
            sharedBlocked[key] = blocked;
        }
        return blocked;
    }

    private static bool ComputeBlocked(Cell cell, bool useBlockFunctions, int minHeightAccepted, bool allowWater)
    {
        MapController mapController = Game.I.mapController;
        MapTerrain terrain = mapController.GetTerrain(cell);
        if (terrain == null)
        {
            return true;
        }
        if (terrain.Height < minHeightAccepted)
        {
            return true;
        }
        if (useBlockFunctions)
        {
            return allowWater ? Grid.BlockFunc_AllowWater(cell) : Grid.BlockFunc_NoAllowWater(cell);
        }
        return false;
    }

    private static void BuildPath(Node end, List<Cell> path)
    {
        for (Node n = end; n != null; n = n.parent)
        {
            path.Add(n.cell);
        }
        path.Reverse();
    }

    private Node GetNode(Cell cell)
    {
        if (cell == null || cell.isOuter)
        {
            return null;
        }
        return nodes.SafeGet(Key(cell.i, cell.j));
    }

    private static long Key(int i, int j)
    {
        return ((long)(i + 0x8000) << 16) | (uint)(j + 0x8000);
    }
}
