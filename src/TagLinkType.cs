/// <summary>
/// The kind of a connection (tag link) between two villagers: a relation between them, or an
/// action that one does to the other (named with its active name).
/// </summary>
public enum TagLinkType
{
    Relation,
    Action
}
