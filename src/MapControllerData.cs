using System.Collections;

/// <summary>
/// Saves the map: the MapController's payload (grid size, seed...) and the data of each inner
/// terrain, by its index in GetAllInnerTerrains(). The arrays are sized from the live terrain
/// count; a save with another count is read by its own stored count.
/// </summary>
public class MapControllerData : AbstractSaveData
{
    private const string KEY = "mapController";
    private const string COUNT_KEY = "terrains_count";
    private const int TERRAINS_PER_FRAME = 64;

    private MapTerrainSaveData[] terrainsData;
    private MapController connected;
    private bool loaded;

    public MapControllerData(int nTerrains)
    {
        terrainsData = new MapTerrainSaveData[nTerrains];
    }

    public void Connect(MapController mapController)
    {
        connected = mapController;
    }

    public void SetValues(MapController mapController)
    {
        connected = mapController;
        var terrains = mapController.GetAllInnerTerrains();
        terrainsData = new MapTerrainSaveData[terrains.Count];
        for (int i = 0; i < terrains.Count; i++)
        {
            terrainsData[i] = terrains[i].saveData;
        }
    }

    public void Save()
    {
        SS.SetSerialized(KEY, connected.saveData);
        SS.SetInt(COUNT_KEY, terrainsData.Length);
        for (int i = 0; i < terrainsData.Length; i++)
        {
            SS.SetSerialized($"terrain_{i}", terrainsData[i]);
        }
    }

    /// <summary>
    /// Reads the terrains a slice per frame, so a big map does not stall a frame.
    /// </summary>
    public IEnumerator Load()
    {
        loaded = SS.HasKey(KEY);
        int count = SS.GetInt(COUNT_KEY, terrainsData.Length);
        terrainsData = new MapTerrainSaveData[count];
        for (int i = 0; i < count; i++)
        {
            terrainsData[i] = SS.GetSerializedOrNew<MapTerrainSaveData>($"terrain_{i}");
            if (i % TERRAINS_PER_FRAME == TERRAINS_PER_FRAME - 1)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// The map is rebuilt from its payload, then each inner terrain takes its saved data.
    /// </summary>
    public IEnumerator GetValues(MapController mapController)
    {
        if (loaded)
        {
            SS.PopulateSerialized(KEY, mapController.saveData);
        }
        yield return mapController.LoadFromSaveDataCO(terrainsData);
    }
}
