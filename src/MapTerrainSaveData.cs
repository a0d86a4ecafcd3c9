using UnityEngine;
using Color = UnityEngine.Color;

/// <summary>
/// Serializable, so Unity and .NET serializers can store its public fields.
/// </summary>
[System.Serializable]
public class MapTerrainSaveData
{
    public int Height;

    public int Cap;

    public int PrevDefID;

    public int[] ssDefs;
}
