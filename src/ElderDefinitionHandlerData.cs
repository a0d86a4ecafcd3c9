/// <summary>
/// Saves the ElderDefinitionHandler (the elder of this story and the per-elder data). The handler
/// keeps its state in one payload (ISaveable.SaveData): it is written as a whole, read back into
/// the live payload, and the handler then rebuilds itself from it (LoadFromSaveData).
/// </summary>
public class ElderDefinitionHandlerData : AbstractSaveData
{
    private const string KEY = "elderDefinitionHandler";

    private ISaveData data;
    private bool loaded;

    public void SetValues(ElderDefinitionHandler handler)
    {
        data = handler.SaveData;
    }

    public void GetValues(ElderDefinitionHandler handler)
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
            UnityEngine.Debug.LogWarning("No elderDefinitionHandler data in the save");
        }
    }
}
