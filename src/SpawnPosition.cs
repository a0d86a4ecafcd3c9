/// <summary>
/// The side of the village where something appears.
/// </summary>
public enum SpawnPosition
{
    LEFT,
    TOP,
    BOTTOM,
    RIGHT
}
