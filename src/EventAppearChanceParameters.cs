/*
 * Holds the data that turns timeline curves, yearly curves or per-year values into chance numbers.
 * EventClassChanceCollection finds the EventClassChanceParameters entry for an event class, and
 * that entry's Evaluate reads either its timeline curve or its year curves, depending on
 * timingType.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class EventAppearChanceParameters : MonoBehaviour
{
    public TimelineCurve timelineCurve;

    public float Evaluate()
    {
        return timelineCurve.Evaluate();
    }
}

public class EventClassChanceCollection : MonoBehaviour
{
    public List<EventClassChanceParameters> collection;

    public EventClassChanceParameters GetParams(EventClass eventClass)
    {
        if (collection == null || collection.Count == 0)
            return null;

        // Returns null when the list is missing, empty or has no match; when several entries share
        // a class, the first in list order wins.
        if (collection.Count(x => x.eventClass == eventClass) == 0)
            return null;

        return collection.First(x => x.eventClass == eventClass);
    }
}

[System.Serializable]
public class EventClassChanceParameters
{
    public EventClass eventClass;
    
    /// <summary>
    /// The values start at 1, so a serialized 0 matches no case and Evaluate throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public enum TimingType { Timeline = 1, Yearly = 2 }
    public TimingType timingType = TimingType.Timeline;
    public TimelineCurve timelineCurve;
    public YearCurves yearCurves;

    public float Evaluate()
    {
        switch (timingType)
        {
            case TimingType.Timeline:
                return timelineCurve.Evaluate();
            case TimingType.Yearly:
                return yearCurves.Evaluate();
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }
}

public class EventGoodChanceParameters : MonoBehaviour
{
    public YearFloats yearFloats;

    public float Evaluate()
    {
        return yearFloats.Evaluate();
    }
}

public class EventNatureChanceParameters : MonoBehaviour
{
    public int changingWeight = 1;
    public int changingTemporaryWeight = 2;
    public int effectingWeight = 2;
}
