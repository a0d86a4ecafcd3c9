/*
 * Asset type, creatable from the Unity menu, for a game parameter holding a float.
 */
using UnityEngine;

[CreateAssetMenu]
public class FloatGameParameter : GameParameter<float>{}
