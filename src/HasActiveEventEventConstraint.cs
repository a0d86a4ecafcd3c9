/*
 * Passes when any of the listed event definitions is among the event controller's active events,
 * and otherwise returns an error that names the whole list. Its text and tooltip name only the
 * first listed event, and it supplies no sprite.
 */
using Cat.Localization;
using UnityEngine;

public class HasActiveEventEventConstraint : EventConstraint {
    public EventDefinition[] anyActiveEvents;

    public override bool CheckValidity(bool continuousState, out string errorStr) {
        errorStr = "";
        var ec = Game.I.eventController;
        for (int iActive = 0; iActive < anyActiveEvents.Length; iActive++) {
            var ev = anyActiveEvents[iActive];
            // Returns at the first active match; an empty list falls through to failure.
            if (ec.IsInActiveEvents(ev))
                return true;
        }
        errorStr = "HasActiveEventEventConstraint: " + anyActiveEvents.ToJoinedString();
        return false;
    }
    public override Sprite Sprite {
        get {
            return null;
        }
    }
    public override string Text {
        get {
            // Expects at least one entry, since only index 0 is used for the label.
            return LocalizationEngine.GetText("constraint_event_active", anyActiveEvents[0].GetPrettyName(false));
        }
    }
    public override string TooltipText {
        get {
            return LocalizationEngine.GetText ("tp_constraint_event_active", anyActiveEvents[0].GetPrettyName(false));
        }
    }
}
