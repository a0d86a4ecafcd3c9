using System.Collections;

/// <summary>
/// Saves the BuildingsHandler (the buildings standing, their state and their workers' assignments).
/// </summary>
public class BuildingHandlerData : PayloadSaveData
{
    public BuildingHandlerData() : base("buildingsHandler")
    {
    }

    public void SetValues(BuildingsHandler handler)
    {
        Keep(handler.SaveData);
    }

    public IEnumerator GetValues(BuildingsHandler handler)
    {
        Populate(handler.SaveData);
        yield return handler.LoadFromSaveDataCO();
    }
}
