/// <summary>
/// An effect on creatures of any kind (animals, monsters, pips).
/// </summary>
public abstract class CreatureEventEffect : EventEffect<Creature>
{
    public override GameDefinitionType SelectionType => GameDefinitionType.CreatureDefinition;
}
