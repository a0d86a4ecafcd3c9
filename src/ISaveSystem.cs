using System.Collections;

/// <summary>
/// A keyed store of saved values behind one file per key and slot: values are set and read in
/// memory, Save writes them out and Load reads them back.
/// </summary>
public interface ISaveSystem
{
    /// <summary>
    /// The key of the file currently in use, with its slot.
    /// </summary>
    string ActualSaveKey { get; }

    void ForceSaveKey(string key);
    void ForceSlotAndLoad(int slot);
    bool ExistsFile();
    void CopyTo(string newKey);

    void Save();
    IEnumerator SaveCO();
    void Load();
    void Delete();

    bool HasKey(string key);
    void SetInt(string key, int value);
    int GetInt(string key, int defaultValue = 0);
    void SetBool(string key, bool value);
    bool GetBool(string key, bool defaultValue = false);
    void SetSerialized<T>(string key, T value);
    T GetSerialized<T>(string key);
    T GetSerializedOrNew<T>(string key) where T : new();

    /// <summary>
    /// Copies the stored values of a key into an existing object, field by field.
    /// </summary>
    bool PopulateSerialized(string key, object target);
}
