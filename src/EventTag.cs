/// <summary>
/// The tag an event trait stands for (read by name from the data and the statistics).
/// </summary>
public enum EventTag
{
    None = 0,
    Fire = 1,
    Water = 2,
    Cold = 3,
    Heat = 4,
    Disease = 5,
    Hunger = 6,
    Beasts = 7,
    Spirits = 8,
    Wealth = 9,
    Faith = 10,
    Weather = 11,
}
