using System.Collections;

/// <summary>
/// Saves the BuildingsHandler (the buildings standing, their state and their workers' assignments).
/// The handler keeps its state in one payload (ISaveable.SaveData): it is written as a whole, read
/// back into the live payload, and the handler then rebuilds itself from it (LoadFromSaveData).
/// </summary>
public class BuildingHandlerData : AbstractSaveData
{
    private const string KEY = "buildingsHandler";

    private ISaveData data;
    private bool loaded;

    public void SetValues(BuildingsHandler handler)
    {
        data = handler.SaveData;
    }

    public IEnumerator GetValues(BuildingsHandler handler)
    {
        if (loaded)
        {
            SS.PopulateSerialized(KEY, handler.SaveData);
        }
        yield return handler.LoadFromSaveDataCO();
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
            UnityEngine.Debug.LogWarning("No buildingsHandler data in the save");
        }
    }
}
