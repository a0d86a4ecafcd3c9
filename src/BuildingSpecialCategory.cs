/// <summary>
/// Special category of a building, parsed by name and matched by building filters.
/// </summary>
public enum BuildingSpecialCategory
{
    None,
    Plant,
    Hunting,
    Elder
}
