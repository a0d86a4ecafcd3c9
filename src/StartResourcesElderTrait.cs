using System.Collections.Generic;

/// <summary>
/// Elder trait: resources added to the starting stock.
/// </summary>
public class StartResourcesElderTrait : TraitDefinition
{
    public List<Resource> Resources = new List<Resource>();

    public override TraitType TraitType => TraitType.Elder_Trait;

    public override string EffectName => "elder_startresources";
}
