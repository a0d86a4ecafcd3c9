/// <summary>
/// Saves the ElderDefinitionHandler (the elder of this story and the per-elder data).
/// </summary>
public class ElderDefinitionHandlerData : PayloadSaveData
{
    public ElderDefinitionHandlerData() : base("elderDefinitionHandler")
    {
    }

    public void SetValues(ElderDefinitionHandler handler)
    {
        Keep(handler.SaveData);
    }

    public void GetValues(ElderDefinitionHandler handler)
    {
        Populate(handler.SaveData);
        handler.LoadFromSaveData();
    }
}
