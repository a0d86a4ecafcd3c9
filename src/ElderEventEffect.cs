/// <summary>
/// An effect on the village's elder.
/// </summary>
public abstract class ElderEventEffect : EventEffect<Elder>
{
    public override GameDefinitionType SelectionType => GameDefinitionType.ElderDefinition;
}
