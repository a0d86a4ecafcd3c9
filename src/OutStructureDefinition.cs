using UnityEngine;

/// <summary>
/// A kind of structure outside the village (on the outer ring of the map).
/// </summary>
public class OutStructureDefinition : ScriptableObject
{
    public int ID;
}
