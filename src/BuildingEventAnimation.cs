/// <summary>
/// The animation of an event targeting buildings.
/// </summary>
public class BuildingEventAnimation : EventAnimation<Building>
{
}
