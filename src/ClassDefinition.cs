using UnityEngine;

/// <summary>
/// A villager's class (one of the parts of a villager).
/// </summary>
public class ClassDefinition : SubPipDefinition
{
    public TraitDefinition[] traits = new TraitDefinition[0];

    public override GameDefinitionType DefType => GameDefinitionType.PipDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;
}
