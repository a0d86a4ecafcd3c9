/// <summary>
/// A game element that events and traits act on: it has a definition, dynamic traits and tags.
/// </summary>
public interface IGameplayElement
{
    GameElementDefinition Definition { get; }
    DynamicTraits DynamicTraits { get; }
    void AddDynamicTrait(ParameterizedTrait ptr, int duration = 0);
    void RemoveDynamicTrait(ParameterizedTrait ptr);
    void RefreshTraitsUI();
    void PulseFocus();
    bool HasTag(TraitDefinition tagTrait);
    void AddTag(TraitDefinition tagTrait);
    void AddTag(TraitDefinition tagTrait, int level, GameElementDefinition gedTarget, GameElementDefinition gedCondition, LabelDefinition labelDef = null);
    string OwnName(bool forceNoColor = false);
}
