/// <summary>
/// An effect on map terrains.
/// </summary>
public abstract class TerrainEventEffect : EventEffect<MapTerrain>
{
    public override GameDefinitionType SelectionType => GameDefinitionType.TerrainDefinition;
}
