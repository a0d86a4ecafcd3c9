/*
 * Float modifier that scales its input by one plus percentIncrease.
 */
using UnityEngine;

[CreateAssetMenu]
public class FloatPercentModifier : FloatModifier
{
    [UnityEngine.Header("Modifier")]
    [Range(-3,3)]
    public float percentIncrease;
    public override float Apply(float fromValue)
    {
        // For example, percentIncrease 0.5 turns 10 into 15, and -1 gives 0.
        return fromValue * (1 + percentIncrease);
    }
}
