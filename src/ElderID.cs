/// <summary>
/// Elder definitions that the code recognises by id; the value is the definition's ID.
/// </summary>
public enum ElderID
{
    None = 0,
    Default = 1,
    Santa = 2
}
