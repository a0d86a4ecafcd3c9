using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A selector of creatures: its kind gives the starting candidates, the filters and the event's
/// effects narrow them down, and its selection picks among them.
/// </summary>
public abstract class CreatureEventSelector : EventSelector<Creature>
{
    [Header("Filters")]
    public CreatureSelectionFilters creatureSelectionFilters = new CreatureSelectionFilters();

    public override GameDefinitionType DefinitionType => GameDefinitionType.CreatureDefinition;

    protected abstract List<Creature> GetInitialConditionTargets();

    protected abstract List<Creature> SelectInternal(bool checkOnly);

    public override List<Creature> Select(bool checkOnly)
    {
        return SelectInternal(checkOnly);
    }

    public override List<Creature> GetPossibleTargets()
    {
        List<Creature> candidates = creatureSelectionFilters.ApplyFilters(GetInitialConditionTargets());

        CreatureEventLogic logic = GetComponent<CreatureEventLogic>();
        if (logic != null)
            candidates = logic.FilterTargetsOnEffects(candidates);

        return candidates;
    }
}
