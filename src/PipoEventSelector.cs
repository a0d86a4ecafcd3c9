/*
 * Builds the candidate pip list for pip-targeting selectors. Subclasses supply the starting set,
 * which GetPossibleTargets passes through pipSelectionFilters and through the effect filter of the
 * PipoEventLogic on the same object. It can then reorder the list so one filtered pip leads.
 * Finally it drops creatures already selected by the object's StartSequenceGeneralAnimation when
 * that animation keeps its selection.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PipoEventSelector : AliveEventSelector<Pipo>
{
    public bool filterOnlyFirst;
    public bool canTargetAnybody;
    PipoEventLogic pipoEL;
    [Header("Filters")] public PipSelectionFilters pipSelectionFilters = new PipSelectionFilters();

    public override GameDefinitionType DefinitionType
    {
        get { return GameDefinitionType.PipDefinition; }
    }


    public override string TypeText
    {
        get { return Cat.Localization.LocalizationEngine.GetText("ui_pip"); }
    }

    protected abstract List<Pipo> GetInitialConditionTargets();

    public override List<Pipo> GetPossibleTargets()
    {
        List<Pipo> candidatePips = GetInitialConditionTargets();

        candidatePips = pipSelectionFilters.ApplyFilters(candidatePips, select_all || canTargetAnybody);
        candidatePips = FilterOnEffects(candidatePips);

        // The lead pip is drawn at random from the fully filtered list. The rest are rebuilt from
        // the initial targets with only the effect filter, so only the lead must pass
        // pipSelectionFilters. If none passes, the filtered list is returned as is.
        if (filterOnlyFirst)
        {
            List<Pipo> tempPips = new List<Pipo>();
            Pipo filteredPip = RandomUtilities.ChooseOne(candidatePips);
            if (filteredPip == null)
            {
                Cat.Debug.LogWarning("Could not get the filtered pip for " + name);
                return candidatePips;
            }

            tempPips.Add(filteredPip);
            candidatePips = GetInitialConditionTargets();
            candidatePips = FilterOnEffects(candidatePips);
            candidatePips.Remove(filteredPip);
            tempPips.AddRange(candidatePips);
            candidatePips = tempPips;
        }

        StartSequenceGeneralAnimation anim = GetComponent<StartSequenceGeneralAnimation>();
        // A StartSequenceGeneralAnimation must be on this object.
        if (anim.keepTheSameSelectionForContinuous)
        {
            candidatePips =
                candidatePips.Where(w => anim.LatestData.selectedCreatures.Contains(w) == false).ToList();
        }


        return candidatePips;
    }

    List<Pipo> FilterOnEffects(List<Pipo> pips)
    {
        // Cached after the first successful lookup. Without it the list is returned unchanged and
        // a warning is logged on each call.
        if (pipoEL == null)
            pipoEL = GetComponent<PipoEventLogic>();
        if (pipoEL != null)
        {
            pips = pipoEL.FilterTargetsOnEffects(pips);
        }

        if (pipoEL == null)
        {
            Debug.LogWarning("Event " + name + " trying to check effects on no PipoEventLogic. Skipping it.");
        }

        return pips;
    }
}
