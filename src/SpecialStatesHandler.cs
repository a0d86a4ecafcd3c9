/*
 * Loads every creature (CSS) and building (BSS) special state definition from DataLoader in one
 * go, on Awake or on the first accessor call if that comes earlier. It then caches four states by
 * fixed name. Every public getter calls Initialise first, so reads made before Awake still work.
 * Name lookups are case-insensitive linear searches over the lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows the creature and building special state definitions (Game.I.specialStatesHandler),
/// including the ones the game sets by itself. It reads them from DataLoader on first use.
/// </summary>
public class SpecialStatesHandler : MonoBehaviour
{
    public const string ABANDONED_BSS = "bss_abandoned";
    public const string OFFSEASON_BSS = "bss_offseason";
    public const string UNREACHABLE_BSS = "bss_unreachable";
    public const string HUNGRY_CSS = "css_hungry";

    private List<CreatureSpecialStateDefinition> allCSSDefinitions;
    private List<BuildingSpecialStateDefinition> allBSSDefinitions;
    private BuildingSpecialStateDefinition abandonedBSS;
    private BuildingSpecialStateDefinition offSeasonBSS;
    private BuildingSpecialStateDefinition unreachableBSS;
    private CreatureSpecialStateDefinition hungryCSS;

    public BuildingSpecialStateDefinition AbandonedBSS { get { Initialise(); return abandonedBSS; } }
    public BuildingSpecialStateDefinition OffSeasonBSS { get { Initialise(); return offSeasonBSS; } }
    public BuildingSpecialStateDefinition UnreachableBSS { get { Initialise(); return unreachableBSS; } }
    public CreatureSpecialStateDefinition HungryCSS { get { Initialise(); return hungryCSS; } }

    private void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Reads the definitions once; later calls do nothing.
    /// </summary>
    public void Initialise()
    {
        // allCSSDefinitions doubles as the loaded flag. Both lists are set before the lookups
        // below, so the Initialise calls inside those lookups return at once instead of recursing.
        if (allCSSDefinitions != null) return;
        allCSSDefinitions = DataLoader.LoadAllCSSDefinitions();
        allBSSDefinitions = DataLoader.LoadAllBSSDefinitions();
        // Each cached state is null when no definition carries that name.
        abandonedBSS = GetBSSByName(ABANDONED_BSS);
        offSeasonBSS = GetBSSByName(OFFSEASON_BSS);
        unreachableBSS = GetBSSByName(UNREACHABLE_BSS);
        hungryCSS = GetCSSByName(HUNGRY_CSS);
    }

    public List<CreatureSpecialStateDefinition> GetAllCSSDefinitions()
    {
        Initialise();
        // The cached list itself is returned, not a copy, so any change a caller makes is seen by
        // every later lookup.
        return allCSSDefinitions;
    }

    public List<BuildingSpecialStateDefinition> GetAllBSSDefinitions()
    {
        Initialise();
        return allBSSDefinitions;
    }

    /// <summary>
    /// Case-insensitive; null when there is no such state.
    /// </summary>
    public BuildingSpecialStateDefinition GetBSSByName(string bssName)
    {
        // Find returns the first match. If two names differ only in case, the one earlier in the
        // list wins.
        return GetAllBSSDefinitions().Find(x => string.Equals(x.name, bssName, System.StringComparison.OrdinalIgnoreCase));
    }

    public CreatureSpecialStateDefinition GetCSSByName(string cssName)
    {
        return GetAllCSSDefinitions().Find(x => string.Equals(x.name, cssName, System.StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Unlike the name lookups, IDs must match exactly. The result is null when none does.
    /// </summary>
    public CreatureSpecialStateDefinition GetCSSByID(int id) => GetAllCSSDefinitions().Find(x => x.ID == id);
}
