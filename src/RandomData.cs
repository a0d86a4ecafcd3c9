/// <summary>
/// Saves the game's CRandom, so the rolls after a load are the ones that would have come (see
/// SaveGameData.Test). CRandom's state (seeds, call count) is written as its serializable fields
/// and read back into the live instance.
/// </summary>
public class RandomData : AbstractSaveData
{
    private const string KEY = "random";

    private CRandom random;
    private bool loaded;

    public void SetValues(CRandom cRandom)
    {
        random = cRandom;
    }

    public void GetValues(CRandom cRandom)
    {
        if (!loaded)
        {
            UnityEngine.Debug.LogWarning("No random state in the save: the rolls start over");
            return;
        }
        SS.PopulateSerialized(KEY, cRandom);
    }

    public void Save()
    {
        SS.SetSerialized(KEY, random);
    }

    public void Load()
    {
        loaded = SS.HasKey(KEY);
    }

    public override string ToString()
    {
        return random == null ? "Random: -" : $"Random: {random.CallCount} calls";
    }
}
