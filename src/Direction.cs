/// <summary>
/// The four sides of a cell, in the clockwise order of Grid.clockwiseOrder (N, E, S, W), so a
/// direction plus a number of quarter turns is a direction again; NONE is no side.
/// </summary>
public enum Direction
{
    N = 0,
    E = 1,
    S = 2,
    W = 3,
    NONE = 4
}
