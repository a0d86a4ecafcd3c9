using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Base of every game definition (resources, buildings, creatures, terrains, events, traits...).
/// DataLoader creates them from the JSON files in Resources/Data and resolves the references between them by name.
/// </summary>
public class GameElementDefinition : ScriptableObject, IGEDFeedback
{
    /// <summary>
    /// Traits that apply to the whole game (difficulty, elder...). Filled by whoever grants them
    /// and read through GTH and ValueFromGlobalTraits.
    /// </summary>
    public static List<ParameterizedTrait> GlobalTraits = new List<ParameterizedTrait>();

    // Definitions the player has met at least once (kept for the whole session) and during the
    // current game; keyed by UNIQUE_ENTITY_ID.
    private static readonly HashSet<string> encounteredIDs = new HashSet<string>();
    private static readonly HashSet<string> examinedIDs = new HashSet<string>();
    private static readonly HashSet<string> seenThisGameIDs = new HashSet<string>();
    private static readonly HashSet<string> unlockedIDs = new HashSet<string>();

    [Header("Definition")]
    public int ID;
    public Sprite icon;
    public string prettyNameKey;
    public UnlockTrigger unlockTrigger = new UnlockTrigger();

    /// <summary>
    /// Traits given in the data with their parameters, on top of DefaultTraits.
    /// </summary>
    public List<ParameterizedTrait> parTraits = new List<ParameterizedTrait>();

    private Ref<List<ParameterizedTrait>> allTraits;

    public string Name => name;

    public virtual GameDefinitionType DefType => GameDefinitionType.NONE;

    /// <summary>
    /// Key used by the statistics and the encyclopedia; the definition names are unique.
    /// </summary>
    public virtual string UNIQUE_ENTITY_ID => name;

    public GameElementDefinition GDef => this;

    public virtual Sprite SpecificIcon => icon;

    /// <summary>
    /// The plain traits of the definition, each taken with its default parameters.
    /// </summary>
    protected virtual TraitDefinition[] DefaultTraits => null;

    /// <summary>
    /// DefaultTraits with default parameters followed by parTraits, built once on first use.
    /// </summary>
    public Ref<List<ParameterizedTrait>> AllTraits
    {
        get
        {
            if (allTraits.isNull || allTraits.r == null)
            {
                List<ParameterizedTrait> list = new List<ParameterizedTrait>();
                TraitDefinition[] defaults = DefaultTraits;
                if (defaults != null)
                {
                    for (int i = 0; i < defaults.Length; i++)
                    {
                        if (defaults[i] != null) list.Add(defaults[i].DefaultParameterized);
                    }
                }
                if (parTraits != null)
                {
                    for (int i = 0; i < parTraits.Count; i++)
                    {
                        if (parTraits[i] != null && parTraits[i].trait != null) list.Add(parTraits[i]);
                    }
                }
                allTraits = new Ref<List<ParameterizedTrait>>(list);
            }
            return allTraits;
        }
    }

    /// <summary>
    /// Forgets the cached trait list, after the traits of the definition changed.
    /// </summary>
    public void RefreshAllTraits()
    {
        allTraits.Unset();
    }

    public bool HasTrait(TraitDefinition trait)
    {
        if (trait == null) return false;
        List<ParameterizedTrait> list = AllTraits.r;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].trait == trait || list[i].trait.ID == trait.ID && list[i].trait.GetType() == trait.GetType())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sum of the dynamic values of the traits of type T that this definition has.
    /// </summary>
    public int ValueFromTraits<T>() where T : TraitDefinition
    {
        int sum = 0;
        List<ParameterizedTrait> list = AllTraits.r;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].trait is T)
            {
                sum += list[i].ValueDyn;
            }
        }
        return sum;
    }

    /// <summary>
    /// Sum of the dynamic values of the global traits of type T.
    /// </summary>
    public static int ValueFromGlobalTraits<T>() where T : TraitDefinition
    {
        int sum = 0;
        for (int i = 0; i < GlobalTraits.Count; i++)
        {
            if (GlobalTraits[i].trait is T)
            {
                sum += GlobalTraits[i].ValueDyn;
            }
        }
        return sum;
    }

    /// <summary>
    /// Applies the definition's own traits to itself (a special-state trait setting a flag of the
    /// special state, a skill trait setting the skill of a race...). DataLoader calls it once after
    /// loading.
    /// </summary>
    public virtual void ApplyOwnTraits()
    {
        List<ParameterizedTrait> list = AllTraits.r;
        for (int i = 0; i < list.Count; i++)
        {
            list[i].trait.AddDynamicTo(this, list[i].ValueDyn);
        }
    }

    public virtual string GetPrettyName(bool forceNoColor = false)
    {
        string key = string.IsNullOrEmpty(prettyNameKey) ? name.ToLower() : prettyNameKey;
        return LocalizationEngine.GetText(key);
    }

    public virtual string GetDescription()
    {
        string key = string.IsNullOrEmpty(prettyNameKey) ? name.ToLower() : prettyNameKey;
        return LocalizationEngine.GetText("desc_" + key);
    }

    #region Unlocking and encounters

    /// <summary>
    /// A definition without an unlock trigger is always unlocked; otherwise it is unlocked once
    /// Unlock has been called for it (after its trigger was reached).
    /// </summary>
    public virtual bool IsUnlocked()
    {
        if (unlockTrigger == null || !unlockTrigger.HasTrigger()) return true;
        return unlockedIDs.Contains(UNIQUE_ENTITY_ID);
    }

    public void Unlock()
    {
        unlockedIDs.Add(UNIQUE_ENTITY_ID);
    }

    /// <summary>
    /// Unlocks the definition when its trigger is reached now; returns true if it got unlocked.
    /// </summary>
    public bool TryUnlock()
    {
        if (IsUnlocked()) return false;
        if (!unlockTrigger.CheckTrigger()) return false;
        Unlock();
        return true;
    }

    public void SetEncountered()
    {
        encounteredIDs.Add(UNIQUE_ENTITY_ID);
        seenThisGameIDs.Add(UNIQUE_ENTITY_ID);
    }

    public bool IsEncountered()
    {
        return encounteredIDs.Contains(UNIQUE_ENTITY_ID);
    }

    public bool IsSeenThisGame()
    {
        return seenThisGameIDs.Contains(UNIQUE_ENTITY_ID);
    }

    /// <summary>
    /// Encountered but not yet looked at in the encyclopedia.
    /// </summary>
    public bool IsToBeExamined()
    {
        return IsEncountered() && !examinedIDs.Contains(UNIQUE_ENTITY_ID);
    }

    public void SetExamined()
    {
        examinedIDs.Add(UNIQUE_ENTITY_ID);
    }

    public static HashSet<string> UnlockedIDs => unlockedIDs;

    #endregion

    public override string ToString()
    {
        return name;
    }
}
