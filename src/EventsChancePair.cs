using System;

/// <summary>
/// Change of the weight of the events that carry Trait (0.5 adds half the weight again).
/// </summary>
[Serializable]
public class EventsChancePair
{
    public EventTrait Trait;
    public float Value;
}
