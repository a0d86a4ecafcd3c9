/// <summary>
/// Life cycle of a building: Planning (being placed), Planned, WIP (under construction), Built,
/// Ruins.
/// </summary>
public enum BuildingState
{
    None,
    Planning,
    Planned,
    WIP,
    Built,
    Ruins
}
