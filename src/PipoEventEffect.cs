/// <summary>
/// An effect on villagers (pips).
/// </summary>
public abstract class PipoEventEffect : EventEffect<Pipo>
{
    public override GameDefinitionType SelectionType => GameDefinitionType.PipDefinition;
}
