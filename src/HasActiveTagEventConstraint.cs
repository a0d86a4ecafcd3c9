/*
 * Passes when any listed event trait appears in the active continuous events tracked by
 * EventController.Instance, and otherwise returns an error string naming every listed trait. Its
 * icon is the generic event-definition sprite, and its text and tooltip name only the first trait.
 */
using Cat.Localization;
using UnityEngine;

public class HasActiveTagEventConstraint : EventConstraint {
    public EventTrait[] anyActiveEventTraits;

    public override bool CheckValidity(bool continuousState, out string errorStr) {
        errorStr = "";
        var ec = EventController.Instance;
        // Stops at the first matching trait; an empty list always fails.
        for (int iActive = 0; iActive < anyActiveEventTraits.Length; iActive++) {
            var ev = anyActiveEventTraits[iActive];
            if (ec.TraitIsInActiveContinuousEvents(ev))
                return true;
        }
        errorStr = "HasActiveEventEventTrait: " + anyActiveEventTraits.ToJoinedString();
        return false;
    }
    public override Sprite Sprite {
        get {
            return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.EventDefinition);
        }
    }
    public override string Text {
        get {
            // Requires at least one trait, because only index 0 feeds the label.
            return LocalizationEngine.GetText("constraint_event_active", anyActiveEventTraits[0].GetPrettyName(false));
        }
    }
    public override string TooltipText {
        get {
            return LocalizationEngine.GetText("tp_constraint_event_active", anyActiveEventTraits[0].GetPrettyName(false));
        }
    }
}
