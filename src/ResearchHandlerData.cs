/// <summary>
/// Saves the ResearchHandler (known buildings and research in progress). The handler keeps its
/// state in one payload (ISaveable.SaveData): it is written as a whole, read back into the live
/// payload, and the handler then rebuilds itself from it (LoadFromSaveData).
/// </summary>
public class ResearchHandlerData : AbstractSaveData
{
    private const string KEY = "researchHandler";

    private ISaveData data;
    private bool loaded;

    public void SetValues(ResearchHandler handler)
    {
        data = handler.SaveData;
    }

    public void GetValues(ResearchHandler handler)
    {
        if (loaded)
        {
            SS.PopulateSerialized(KEY, handler.SaveData);
        }
        handler.LoadFromSaveData();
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
            UnityEngine.Debug.LogWarning("No researchHandler data in the save");
        }
    }
}
