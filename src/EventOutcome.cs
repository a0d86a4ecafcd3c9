/// <summary>
/// Whether an event (or the option chosen in it) is good or bad for the village.
/// </summary>
public enum EventOutcome
{
    Negative = 0,
    Positive = 1,
}
