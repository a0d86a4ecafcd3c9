using UnityEngine;

/// <summary>
/// A point of the village walkers can be sent to (WalkableGrid keeps one per tile): its position
/// in the world and the cell it stands on.
/// </summary>
public class Waypoint
{
    public Vector3 pos;

    public Waypoint(Vector3 pos, Cell cell)
    {
        this.pos = pos;
    }
}
