/*
 * A trait assigned to event definitions that tags an event with an EventTag, a weather flag and an
 * alignment. Its display name is the localized text keyed by the tag.
 */
using UnityEngine;
using Cat.Localization;


public class EventTrait : TraitDefinition
{
    [Header("Event")]
    public EventTag eventTag;
    public bool IsWeatherTag;
    public Alignment Alignment;
    

    public override TraitType TraitType => TraitType.Event_Tag;
    public override GameDefinitionType AssignedToType
        => GameDefinitionType.EventDefinition;

    public override string CreatePrettyName()
        => LocalizationEngine.GetText("tr_event_tag_"+eventTag);
}
