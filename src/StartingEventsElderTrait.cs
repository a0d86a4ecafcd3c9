using System.Collections.Generic;

/// <summary>
/// Elder trait: these events are active from the first day.
/// </summary>
public class StartingEventsElderTrait : TraitDefinition
{
    public List<EventDefinition> StartEvents = new List<EventDefinition>();

    public override TraitType TraitType => TraitType.Elder_Trait;

    public override string EffectName => "elder_startingevents";
}
