/// <summary>
/// A reference to a definition by kind and ID, as stored in trait parameters. GED resolves it
/// through DefinitionsHelper; for EventDefinition the targets are event traits (event tags).
/// </summary>
public class GameDefRef
{
    public GameDefinitionType Type;
    public int ID;

    public GameDefRef(GameDefinitionType type, int id)
    {
        Type = type;
        ID = id;
    }

    public GameDefRef(int type, int id) : this((GameDefinitionType)type, id)
    {
    }

    /// <summary>
    /// The referenced definition, or null when no definition of that kind has the ID.
    /// </summary>
    public GameElementDefinition GED => DefinitionsHelper.GetDefinition(Type, ID);

    public T As<T>() where T : GameElementDefinition
    {
        return GED as T;
    }

    public override string ToString()
    {
        return Type + ":" + ID;
    }
}
