/*
 * Builds a new TimelineCurve whose keys have their values scaled by multiplier, leaving the input
 * curve's keys unchanged.
 */
using UnityEngine;

[CreateAssetMenu]
public class TimelineCurveMultiplierModifier : TimelineCurveModifier
{
    public float multiplier = 1;
    public override TimelineCurve Apply(TimelineCurve fromValue)
    {
        TimelineCurve newCurve = new TimelineCurve();
        // The constructor takes only keys, so the wrap modes are copied over separately in the
        // next two lines.
        newCurve.curve = new AnimationCurve(fromValue.curve.keys);
        newCurve.curve.preWrapMode = fromValue.curve.preWrapMode;
        newCurve.curve.postWrapMode = fromValue.curve.postWrapMode;
        var keys = newCurve.curve.keys;
        for (int i = 0; i < keys.Length; i++)
        {
            // Only value is scaled; key times and tangents keep their old numbers. For example,
            // multiplier 2 turns a key value of 3 into 6.
            var key = keys[i];
            key.value *= multiplier;
            // Keyframe is a struct, so the edited copy must be stored back into the array.
            keys[i] = key;
        }
        // The keys property hands out a copy, so assigning the array back is what updates the
        // curve.
        newCurve.curve.keys = keys;
        return newCurve;
    }
}
