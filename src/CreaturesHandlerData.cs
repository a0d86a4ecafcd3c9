using System.Collections;

/// <summary>
/// Saves the CreaturesHandler (every creature, placed again on the map and in the buildings).
/// </summary>
public class CreaturesHandlerData : PayloadSaveData
{
    public CreaturesHandlerData() : base("creaturesHandler")
    {
    }

    public void SetValues(CreaturesHandler handler)
    {
        Keep(handler.SaveData);
    }

    public IEnumerator GetValues(CreaturesHandler handler, MapController mapController, BuildingsHandler buildingsHandler)
    {
        Populate(handler.SaveData);
        yield return handler.LoadFromSaveDataCO(mapController, buildingsHandler);
    }
}
