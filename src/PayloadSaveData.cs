using UnityEngine;

/// <summary>
/// Saves a handler that keeps its state in one payload (its SaveData): it is written as a whole under
/// its key, read back into the live payload, and the handler then rebuilds itself from it.
/// </summary>
public abstract class PayloadSaveData : AbstractSaveData
{
    private readonly string key;
    private ISaveData data;
    private bool loaded;

    protected PayloadSaveData(string key)
    {
        this.key = key;
    }

    protected void Keep(ISaveData payload)
    {
        data = payload;
    }

    protected void Populate(ISaveData payload)
    {
        if (loaded)
        {
            SS.PopulateSerialized(key, payload);
        }
    }

    public void Save()
    {
        SS.SetSerialized(key, data);
    }

    public void Load()
    {
        loaded = SS.HasKey(key);
        if (!loaded)
        {
            Debug.LogWarning("No " + key + " data in the save");
        }
    }
}
