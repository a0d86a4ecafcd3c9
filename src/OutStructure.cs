using UnityEngine;

/// <summary>
/// A structure standing outside the village, on a side of the outer ring (MapController places
/// them; events can require one by ID).
/// </summary>
public class OutStructure : MonoBehaviour
{
    public int ID;

    public void Initialise(OutStructureDefinition def, MapOuterTerrain onTerrain)
    {
        ID = def != null ? def.ID : ID;
        name = def != null ? def.name : name;
    }
}
