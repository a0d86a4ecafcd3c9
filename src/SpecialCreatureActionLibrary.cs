/*
 * Tracks one action assignment per building, with the creatures in it, and keeps their icons in
 * step. Assigning shows the action's icon on each creature. Changing or removing hides the icon
 * from the old creatures first. A building holds at most one assignment, so assigning again
 * replaces the earlier one. Clear empties the table without hiding any icon.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps which creatures take part in each building's special action (curing, burying, exiling...):
/// the creatures show the action's icon while they are in it.
/// </summary>
public class SpecialCreatureActionLibrary : MonoBehaviour, IClearable
{
    public class Assignment
    {
        public WorkAction action;
        public List<Creature> creatures = new List<Creature>();
        public bool useGenericKey;

        public string IconKey
        {
            // WorkAction.Build gives "action_build", while useGenericKey makes every action share
            // "action_generic". Show and hide both build the key from these fields, so they must
            // not change while creatures are assigned.
            get { return useGenericKey ? "action_generic" : "action_" + action.ToString().ToLowerInvariant(); }
        }
    }

    private readonly Dictionary<Building, Assignment> assignments = new Dictionary<Building, Assignment>();

    public void AssignToSpecialAction(Building building, WorkAction action, Creature[] creatures, GameElementDefinition target = null, bool useGenericKey = false)
    {
        if (building == null)
        {
            return;
        }
        // The earlier assignment's icons are hidden before it is replaced, so no creature keeps a
        // stale icon.
        RemoveFromSpecialAction(building);
        Assignment assignment = new Assignment
        {
            action = action,
            useGenericKey = useGenericKey
        };
        assignments[building] = assignment;
        SetCreatures(assignment, creatures);
    }

    public void ChangeCreaturesInAssignment(Building building, Creature[] creatures)
    {
        Assignment assignment;
        if (building == null || !assignments.TryGetValue(building, out assignment))
        {
            return;
        }
        // The old creatures' icons go before the new list is set, so a creature present in both
        // lists ends with its icon shown.
        HideIcons(assignment);
        SetCreatures(assignment, creatures);
    }

    public void RemoveFromSpecialAction(Building building)
    {
        Assignment assignment;
        if (building == null || !assignments.TryGetValue(building, out assignment))
        {
            return;
        }
        HideIcons(assignment);
        assignments.Remove(building);
    }

    private static void SetCreatures(Assignment assignment, Creature[] creatures)
    {
        // A null array leaves the assignment registered with no creatures. Null entries are
        // skipped. A creature listed twice is added, and its icon shown, twice.
        assignment.creatures.Clear();
        if (creatures == null)
        {
            return;
        }
        foreach (var c in creatures)
        {
            if (c != null)
            {
                assignment.creatures.Add(c);
                c.ShowIcon(assignment.IconKey);
            }
        }
    }

    private static void HideIcons(Assignment assignment)
    {
        foreach (var c in assignment.creatures)
        {
            if (c != null)
            {
                c.HideIcon(assignment.IconKey);
            }
        }
    }

    public void Clear()
    {
        assignments.Clear();
    }
}
