/// <summary>
/// What a tooltip tells of a definition: its name or its description.
/// </summary>
public enum InfoType
{
    Name,
    Description
}
