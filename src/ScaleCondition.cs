using System;
using UnityEngine;

[Serializable]
public class ScaleCondition
{
    // a condition can have a min and max value
    // so if the resource can go below 50% you can specify below 50
    // or if you need any value below 50% you can specify -50-0
    // or any value above 50%, we can specify 50-0
    public ScaleDefinition scale;
    public int minValue;
    public int maxValue; // usually unused

    public bool anyThreat;

    public int ActualMinValue => minValue;
    /// <summary>
    /// A maxValue of 0 means a single value, so max equals min.
    /// </summary>
    public int ActualMaxValue => maxValue == 0 ? minValue : maxValue;
    public bool IsInBetweenZero => minValue < 0 && maxValue > 0;
    public int MaxThreat
    {
        get
        {
            int max = Mathf.Max(ActualMinValue, ActualMaxValue);
            int total = Config.MAX_THREAT_FOR_STRENGTH;
            if (GConfig.I.demoEnabled) total = GConfig.I.demoMaxThreat;
            // Scales written strength to threat and rounds up; the demo uses its own cap.
            return Mathf.CeilToInt((max * total / (float)Config.MAX_EVENT_WRITTEN_STRENGTH));
        }
    }
    public int MinThreat
    {
        get
        {
            int min = Mathf.Min(ActualMinValue, ActualMaxValue);
            int total = Config.MAX_THREAT_FOR_STRENGTH;
            if (GConfig.I.demoEnabled) total = GConfig.I.demoMaxThreat;
            return Mathf.CeilToInt((min * total / (float)Config.MAX_EVENT_WRITTEN_STRENGTH));
        }
    }

}
