using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress over every definition of the game (all profiles' games together): how
/// many were encountered, and how many of those that must be unlocked (the memories) are.
/// </summary>
public class UnlocksHandler : MonoBehaviour
{
    /// <summary>
    /// Writes the share of definitions encountered, as "n%".
    /// </summary>
    public void AssignEncounteredPercentage(ValuedIconUI ui)
    {
        int total = 0;
        int encountered = 0;
        foreach (var def in AllDefinitions())
        {
            total++;
            if (def.IsEncountered())
            {
                encountered++;
            }
        }
        ui.SetText(Percentage(encountered, total) + "%");
    }

    /// <summary>
    /// Writes the share of the definitions with an unlock trigger that are unlocked, as "n%".
    /// </summary>
    public void AssignMemoriesPercentage(ValuedIconUI ui)
    {
        int total = 0;
        int unlocked = 0;
        foreach (var def in AllDefinitions())
        {
            if (def.unlockTrigger == null || !def.unlockTrigger.HasTrigger())
            {
                continue;
            }
            total++;
            if (def.IsUnlocked())
            {
                unlocked++;
            }
        }
        ui.SetText(Percentage(unlocked, total) + "%");
    }

    /// <summary>
    /// Every definition of every kind (traits excluded) of the active expansions.
    /// </summary>
    private static IEnumerable<GameElementDefinition> AllDefinitions()
    {
        foreach (GameDefinitionType type in System.Enum.GetValues(typeof(GameDefinitionType)))
        {
            foreach (var def in DefinitionsHelper.GetAllGameDefinitions(type, false, true))
            {
                yield return def;
            }
        }
    }

    /// <summary>
    /// Rounded down, so 100 means all of them; 0 when there are none.
    /// </summary>
    private static int Percentage(int count, int total)
    {
        return total == 0 ? 0 : Mathf.FloorToInt(count * 100f / total);
    }
}
