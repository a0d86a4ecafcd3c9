/*
 * Base for TimelineCurve modifiers that exposes a serialized TimelineCurve parameter asset through
 * the Parameter override.
 */
using UnityEngine;

public abstract class TimelineCurveModifier : Modifier<TimelineCurve>{
    [SerializeField]
    private TimelineCurveGameParameter parameter;
    public override GameParameter<TimelineCurve> Parameter => parameter;
}
