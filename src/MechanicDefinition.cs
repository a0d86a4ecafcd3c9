using UnityEngine;

/// <summary>
/// A game mechanic that is unlocked during play; events can require it (MechanicsHandler).
/// </summary>
public class MechanicDefinition : ScriptableObject
{
}
