/*
 * Asset type, creatable from the Unity menu, for a game parameter holding a bool value.
 */
using UnityEngine;

[CreateAssetMenu]
public class BoolGameParameter : GameParameter<bool>{}
