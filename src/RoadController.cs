using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The roads of the village: edges between neighbouring cells. A road is the chain of edges along
/// a walk between two buildings; roads share the edges they have in common, and an edge stays
/// while any road still uses it.
/// </summary>
public class RoadController : MonoBehaviour
{
    /// <summary>
    /// The stretch of road between two neighbouring cells.
    /// </summary>
    public class RoadEdge
    {
        public Cell from;

        public Cell to;

        public int users;

        public RoadEdge(Cell from, Cell to)
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// Joins the same two cells, whichever way.
        /// </summary>
        public bool Joins(Cell a, Cell b)
        {
            return (from.Match(a) && to.Match(b)) || (from.Match(b) && to.Match(a));
        }
    }

    private readonly List<RoadEdge> edges = new List<RoadEdge>();

    /// <summary>
    /// Lays a road along the path (consecutive cells); the edges of the road are returned.
    /// </summary>
    public List<RoadEdge> AddRoad(List<Cell> path)
    {
        List<RoadEdge> road = new List<RoadEdge>();
        if (path == null)
        {
            return road;
        }
        for (int k = 0; k + 1 < path.Count; k++)
        {
            RoadEdge edge = FindEdge(path[k], path[k + 1]);
            if (edge == null)
            {
                edge = new RoadEdge(path[k], path[k + 1]);
                edges.Add(edge);
            }
            edge.users++;
            road.Add(edge);
        }
        return road;
    }

    /// <summary>
    /// The road is taken away; its edges go when no other road uses them.
    /// </summary>
    public void RemoveRoad(List<RoadEdge> road)
    {
        if (road == null)
        {
            return;
        }
        for (int k = 0; k < road.Count; k++)
        {
            RoadEdge edge = road[k];
            if (edge == null)
            {
                continue;
            }
            edge.users--;
            if (edge.users <= 0)
            {
                edges.Remove(edge);
            }
        }
    }

    public RoadEdge FindEdge(Cell a, Cell b)
    {
        for (int k = 0; k < edges.Count; k++)
        {
            if (edges[k].Joins(a, b))
            {
                return edges[k];
            }
        }
        return null;
    }

    public void Clear()
    {
        edges.Clear();
    }
}
