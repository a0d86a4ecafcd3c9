/*
 * TimelineCurve modifier that ignores the incoming curve and always returns the asset's
 * forcedCurve field.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class TimelineCurveForcedModifier : TimelineCurveModifier
{
    public TimelineCurve forcedCurve;
    public override TimelineCurve Apply(TimelineCurve fromValue)
    {
        return this.forcedCurve;
    }
}
