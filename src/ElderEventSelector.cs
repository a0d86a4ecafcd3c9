/*
 * Offers the game's elder as the only event target, or no target when Game.I.elder is null. Select
 * returns the same list whether or not checkOnly is set.
 */
using System.Collections.Generic;

/// <summary>
/// Selects the village's elder, when there is one.
/// </summary>
public class ElderEventSelector : EventSelector<Elder>
{
    public override GameDefinitionType DefinitionType => GameDefinitionType.ElderDefinition;

    public override List<Elder> GetPossibleTargets()
    {
        List<Elder> targets = new List<Elder>();
        if (Game.I.elder != null)
            targets.Add(Game.I.elder);
        return targets;
    }

    public override List<Elder> Select(bool checkOnly)
    {
        return GetPossibleTargets();
    }
}
