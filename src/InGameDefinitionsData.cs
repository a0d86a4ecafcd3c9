using System.Collections.Generic;

/// <summary>
/// Definitions made during a story (not read from the data files), kept by name as JSON so that
/// they are saved with the story and dropped with it.
/// </summary>
public class InGameDefinitionsData : AbstractSaveData
{
    private const string KEY = "inGameDefinitions";

    public Dictionary<string, string> definitions = new Dictionary<string, string>();

    public void Save()
    {
        SS.SetSerialized(KEY, definitions);
    }

    public void Load()
    {
        definitions = SS.GetSerialized<Dictionary<string, string>>(KEY) ?? new Dictionary<string, string>();
    }

    public void Clear()
    {
        definitions.Clear();
    }
}
