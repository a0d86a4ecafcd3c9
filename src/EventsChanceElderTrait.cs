/// <summary>
/// Elder trait: events with the given tags come more (or less) often.
/// </summary>
public class EventsChanceElderTrait : TraitDefinition
{
    public EventsChancePair[] Pairs = new EventsChancePair[0];

    public override TraitType TraitType => TraitType.Elder_Trait;

    public override string EffectName => "elder_eventschance";
}
