/// <summary>
/// What kind of event: a risk (bad, driven by a scale's threat), a lucky one, a minor one, a
/// flow of a scale, the weather, a season, a boss, the apocalypse...
/// </summary>
public enum EventNature
{
    None = 0,
    Risk = 1,
    Lucky = 2,
    Minor = 3,
    ScaleFlow = 4,
    Weather = 5,
    ToBe = 6,
    Season = 7,
    Boss = 8,
    Apocalyptic = 9,
    ApocalypticLucky = 10,
    Fated = 11,
    Next = 12,
}
