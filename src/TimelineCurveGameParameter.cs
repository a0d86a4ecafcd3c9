/*
 * Asset type, creatable from the Unity menu, for a game parameter holding a TimelineCurve.
 */
using UnityEngine;

[CreateAssetMenu]
public class TimelineCurveGameParameter : GameParameter<TimelineCurve>{}
