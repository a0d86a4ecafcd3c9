/// <summary>
/// The animation of an event targeting map terrains.
/// </summary>
public class TerrainEventAnimation : EventAnimation<MapTerrain>
{
}
