/// <summary>
/// An effect on buildings (special states, damage...).
/// </summary>
public abstract class BuildingEventEffect : EventEffect<Building>
{
    public override GameDefinitionType SelectionType => GameDefinitionType.BuildingDefinition;
}
