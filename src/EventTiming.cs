/// <summary>
/// Short names for the timings of EventTimingType, as read where an effect's timing is compared.
/// </summary>
public static class EventTiming
{
    public const EventTimingType InstantFromChoice = EventTimingType.InstantFromChoice;
}
