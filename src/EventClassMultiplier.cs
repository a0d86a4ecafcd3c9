/*
 * Serializable pairing of an EventClass with a float multiplier that defaults to 1.
 */
using System;

[Serializable]
public class EventClassMultiplier
{
    public EventClass eventClass;
    public float multiplier = 1;
}
