/// <summary>
/// Main building type, parsed by name from the data and matched by building filters.
/// </summary>
public enum BuildingType
{
    None,
    Dwelling,
    Food,
    Material,
    Crafting,
    Special,
    Task,
}
