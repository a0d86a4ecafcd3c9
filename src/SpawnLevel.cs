/// <summary>
/// How far from the village something appears: inside it, on its inner or outer border, outside
/// it, or hidden beyond the view.
/// </summary>
public enum SpawnLevel
{
    OUTSIDE,
    OUTER_BORDER,
    INNER_BORDER,
    INSIDE,
    HIDDEN
}
