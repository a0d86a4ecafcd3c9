using UnityEngine;

/// <summary>
/// A villager's vip (one of the parts of a villager).
/// </summary>
public class VipDefinition : SubPipDefinition
{
    public TraitDefinition[] traits = new TraitDefinition[0];

    public override GameDefinitionType DefType => GameDefinitionType.VIPDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;
}
