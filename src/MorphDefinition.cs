using UnityEngine;

/// <summary>
/// A villager's morph (one of the parts of a villager).
/// </summary>
public class MorphDefinition : SubPipDefinition
{
    public TraitDefinition[] traits = new TraitDefinition[0];

    public override GameDefinitionType DefType => GameDefinitionType.PipDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;
}
