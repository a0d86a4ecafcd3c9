/// <summary>
/// Saves the ResearchHandler (known buildings and research in progress).
/// </summary>
public class ResearchHandlerData : PayloadSaveData
{
    public ResearchHandlerData() : base("researchHandler")
    {
    }

    public void SetValues(ResearchHandler handler)
    {
        Keep(handler.SaveData);
    }

    public void GetValues(ResearchHandler handler)
    {
        Populate(handler.SaveData);
        handler.LoadFromSaveData();
    }
}
