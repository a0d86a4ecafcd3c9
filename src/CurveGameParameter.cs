/*
 * Asset type, creatable from the Unity menu, for a game parameter holding an AnimationCurve.
 */
using UnityEngine;

[CreateAssetMenu]
public class CurveGameParameter : GameParameter<AnimationCurve>{}
