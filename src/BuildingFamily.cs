/// <summary>
/// Broad family of a building definition.
/// </summary>
public enum BuildingFamily
{
    None,
    Production,
    Dwelling
}
