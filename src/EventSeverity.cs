/// <summary>
/// How hard an arriving event hits, which sets how its arrival is shown.
/// </summary>
public enum EventSeverity
{
    simple = 0,
    minor = 1,
    strong = 2,
    apocalyptic = 3,
    good = 4,
}
