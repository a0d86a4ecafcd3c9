/// <summary>
/// How long an event lasts: instant (bad or good), a flow over several turns, or a weather.
/// </summary>
public enum EventDuration
{
    Instant = 0,
    InstantGood = 1,
    Flow = 2,
    Weather = 3,
    WeatherShort = 4,
}
