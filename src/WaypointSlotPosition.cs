/// <summary>
/// The formation that TravelAroundPointMovement places creatures in around a point.
/// </summary>
public enum WaypointSlotPosition
{
    Circle,
    CircleAroundFirst,
    Center,
    FrontFacing,
    FrontFacing_TwoPips,
    LeftRows,
    RightRows,
    Line
}
