using System.Collections.Generic;

/// <summary>
/// Elder trait: the boss of each period is chosen among these events.
/// </summary>
public class ForcedBossEventElderTrait : TraitDefinition
{
    public List<EventDefinition> Events = new List<EventDefinition>();

    public override TraitType TraitType => TraitType.Elder_Trait;

    public override string EffectName => "elder_forcedboss";
}
