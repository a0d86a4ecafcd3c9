/// <summary>
/// When an effect or an animation runs: when the event appears, on each turn while it lasts, in
/// sync with another animation, or at once when a choice is made.
/// </summary>
public enum EventTimingType
{
    Appearance = 0,
    Continuous = 1,
    Synced = 2,
    InstantFromChoice = 3,
}
