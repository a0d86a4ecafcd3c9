/// <summary>
/// Where the scale gems of a building come from when they are counted.
/// </summary>
public enum GemSourceType
{
    ALL = 0,
    Production = 1,
    SS = 2,
    Traits = 3
}
