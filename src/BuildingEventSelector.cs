using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A selector of buildings: its kind gives the starting candidates (all buildings unless it says
/// otherwise), the filters and the event's effects narrow them down, buildings immune to the event
/// drop out, and the ones that attract or repel it come first or last.
/// </summary>
public abstract class BuildingEventSelector : EventSelector<Building>
{
    [Header("Filters")]
    public BuildingSelectionFilters buildingSelectionFilters = new BuildingSelectionFilters();

    public override GameDefinitionType DefinitionType => GameDefinitionType.BuildingDefinition;

    protected virtual List<Building> GetInitialConditionTargets()
    {
        return Game.I.buildingsHandler.AllBuildings();
    }

    public override List<Building> GetPossibleTargets()
    {
        List<Building> candidates = buildingSelectionFilters.ApplyFilters(GetInitialConditionTargets());

        BuildingEventLogic logic = GetComponent<BuildingEventLogic>();
        if (logic != null)
            candidates = logic.FilterTargetsOnEffects(candidates);

        EventDefinition ev = RelatedEventDefinition;
        if (ev != null)
            candidates.RemoveAll(b => b.ImmuneToEvent(ev));

        return candidates;
    }

    /// <summary>
    /// Splits the candidates by how they take the event: the attracting ones go in prior, the
    /// neutral ones in prior2 and the repelling ones in prior3.
    /// </summary>
    protected void FilterWithAttraction(List<Building> available, List<Building> prior, out List<Building> prior3, out List<Building> prior2)
    {
        prior2 = new List<Building>();
        prior3 = new List<Building>();

        EventDefinition ev = RelatedEventDefinition;
        for (int i = 0; i < available.Count; i++)
        {
            Building b = available[i];
            if (ev != null && b.AttractsEvent(ev))
                prior.Add(b);
            else if (ev != null && b.RepelsEvent(ev))
                prior3.Add(b);
            else
                prior2.Add(b);
        }
    }

    private EventDefinition RelatedEventDefinition
    {
        get
        {
            EventLogic el = GetComponentInParent<EventLogic>();
            return el != null ? el.eventDefinition : null;
        }
    }
}
