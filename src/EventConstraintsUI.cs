/*
 * Lists the conditions an event needs before it can fire and counts the rows in NConstraints. Rows
 * are added in a fixed order: a minimum pip count row, one row per loaded constraint with
 * non-empty text, and finally a pip filter row taken from the event's selector when no
 * HasPipsEventConstraint produced one.
 */
using UI.LocalizationTools;
using UnityEngine;

public class EventConstraintsUI : GameUIElement
{
    private InfoContainerUI infoUI;
    /// <summary>
    /// Reset to zero at the start of every SetConstraints call, then raised once for each row
    /// added, so callers can read how many rows were shown.
    /// </summary>
    public int NConstraints = 0;

    public void SetConstraints(EventDefinition eventDef)
    {
        NConstraints = 0;
        // The container is looked up once and cached for later calls.
        if (infoUI == null)
        {
            infoUI = GetComponent<InfoContainerUI>();
        }
        var constraints = EventController.LoadEventLogicPrefab(eventDef)
            .GetComponentsInChildren<EventConstraint>();
        infoUI.SetTitle("constraint", "info_event_constraint");
        // A minimum pip row appears only from 5 up; for example, requiredMinPips of 4 adds no row.
        if (eventDef.requiredMinPips >= 5)
        {
            infoUI.AddItemWPrefix(SpritesHandler.Instance.GetGeneralIcon("pip_adult"),
                new LocKey("constraint_base_minpips", eventDef.requiredMinPips.ToString()));
            NConstraints++;
        }

        bool foundPipsConstraint = false;
        for (int i = 0; i < constraints.Length; i++)
        {
            // if right constraint not empty
            if (!constraints[i].Text.IsNullOrEmpty())
            {
                // A shown pip constraint blocks the fallback row below, so pip requirements are
                // not listed twice.
                if (constraints[i] is HasPipsEventConstraint)
                    foundPipsConstraint = true;
                infoUI.AddItemWPrefix(constraints[i].Sprite,
                    LocKey.RAW(constraints[i].Text),
                    LocKey.RAW(constraints[i].TooltipText));
                NConstraints++;
            }
        }

        // ADD PIP CONSTRAINTS
        if (!foundPipsConstraint)
        {
            // Reads the selector straight from the definition's EventLogicPrefab, not through
            // LoadEventLogicPrefab as the constraints above do.
            var selector = eventDef.EventLogicPrefab.GetComponent<EventSelector>();
            if (selector != null)
            {
                if (selector is PipoEventSelector pipSelector)
                {
                    var prefixKeyText = HasPipsEventConstraint.PipConstraintText(1, 1,
                        pipSelector.pipSelectionFilters);
                    // Empty filter text means the selector has no pip requirement to describe, so
                    // no row or count is added.
                    if (!prefixKeyText.IsNullOrEmpty())
                    {
                        var prefixTooltip = HasPipsEventConstraint.PipConstraintTooltipText(
                            1, 1,
                            pipSelector.pipSelectionFilters);
                        var prefixIcon = HasPipsEventConstraint.PipConstraintSprite(
                            pipSelector.pipSelectionFilters);
                        infoUI.AddItemWPrefix(prefixIcon,
                            LocKey.RAW(prefixKeyText),
                            LocKey.RAW(prefixTooltip));
                        NConstraints++;
                    }
                }
            }
        }
    }
}
