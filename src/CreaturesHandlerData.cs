using System.Collections;

/// <summary>
/// Saves the CreaturesHandler (every creature, placed again on the map and in the buildings). The
/// handler keeps its state in one payload (ISaveable.SaveData): it is written as a whole, read back
/// into the live payload, and the handler then rebuilds itself from it (LoadFromSaveData).
/// </summary>
public class CreaturesHandlerData : AbstractSaveData
{
    private const string KEY = "creaturesHandler";

    private ISaveData data;
    private bool loaded;

    public void SetValues(CreaturesHandler handler)
    {
        data = handler.SaveData;
    }

    public IEnumerator GetValues(CreaturesHandler handler, MapController mapController, BuildingsHandler buildingsHandler)
    {
        if (loaded)
        {
            SS.PopulateSerialized(KEY, handler.SaveData);
        }
        yield return handler.LoadFromSaveDataCO(mapController, buildingsHandler);
    }

    public void Save()
    {
        SS.SetSerialized(KEY, data);
    }

    public void Load()
    {
        loaded = SS.HasKey(KEY);
        if (!loaded)
        {
            UnityEngine.Debug.LogWarning("No creaturesHandler data in the save");
        }
    }
}
