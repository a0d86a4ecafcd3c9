/// <summary>
/// A game element that events and traits act on: it has a definition, dynamic traits and tags.
/// </summary>
public interface IGameplayElement
{
    GameElementDefinition Definition { get; }
    void PulseFocus();
    void AddTag(TraitDefinition tagTrait, int level, GameElementDefinition gedTarget, GameElementDefinition gedCondition, LabelDefinition labelDef = null);
}
