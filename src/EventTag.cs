/// <summary>
/// The tag an event trait stands for (read by name from the data and the statistics).
/// </summary>
public enum EventTag
{
    None = 0,
    Water = 2,
    Weather = 11,
}
