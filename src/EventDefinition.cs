using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An event as the data describes it: its nature and classes, traits and tags, the scale
/// conditions that make it eligible, its weight and rarity, severity and duration, the chain
/// fields that tie it to the events before and after it, and the prefab of its EventLogic (the
/// selectors, effects, constraints and animations that make it happen).
/// </summary>
public class EventDefinition : GameElementDefinition
{
    /// <summary>
    /// The gem value of a scale from which its danger is at the top.
    /// </summary>
    public const int MAX_DANGER_THRESHOLD = 30;

    [Header("Nature")]
    public EventNature Nature;
    public List<EventClass> classes = new List<EventClass>();
    public EventTrait[] traits = new EventTrait[0];
    public EventSeverity severity;
    public EventDuration duration;
    public int lastingTurns = 1;
    public bool isChoice;
    public bool isInternal;
    public bool isFake;
    public bool isBoon;
    public bool luckyApocalypse;
    public bool unique;
    public bool disableInDemo;
    public bool preventable = true;
    public bool forcedMortal;
    public ExpansionDefinition[] expansions = new ExpansionDefinition[0];
    public MechanicDefinition[] mechanics = new MechanicDefinition[0];

    [Header("Conditions")]
    public List<ScaleCondition> scaleConditions = new List<ScaleCondition>();
    public int requiredMinPips;
    public int minStrength;
    public int minLevel = 1;
    public int maxLevel = Config.MAX_EVENT_WRITTEN_STRENGTH;
    public bool showLevel = true;
    public bool showSingleLevel;

    [Header("Weight")]
    public float weight = 1;
    public int rarity;

    [Header("Boss and minor")]
    public bool canBeBoss;
    public bool bossExclusive;
    public bool canBeMinor;

    [Header("Chain")]
    public List<EventDefinition> nextEvents = new List<EventDefinition>();
    public EventDefinition chainFromEvent;
    public bool unlockedFromChain;
    public bool unlockedWithChain;
    public bool startRelativeChainLocked;
    public bool willFateChain;
    public bool fateSeeded;
    public bool directChained;
    public bool canNextChain;
    public string chainChoicePath;
    public ExclusiveTagPair chainExclusiveTags = new ExclusiveTagPair();
    public int mergedWithEventID;

    [Header("Tags")]
    public string[] currentTags = new string[0];
    public string[] prevTags = new string[0];
    public bool prevTagRequired;
    public TagAssignment[] TagAssignments;
    public LabelDefinition[] ConnectionAssignments;
    public bool TagLinkInverted;
    public int effectSign = -1;

    [Header("Logic")]
    public EventLogic EventLogicPrefab;

    // Counters of the event chooser's statistics, for the current session only.
    [NonSerialized] public int NConsidered;
    [NonSerialized] public int NSelected;
    [NonSerialized] public int NPapable;

    public override GameDefinitionType DefType => GameDefinitionType.EventDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;

    #region Nature

    public static bool IsContinuous(EventDuration duration)
    {
        return duration == EventDuration.Flow || duration == EventDuration.Weather || duration == EventDuration.WeatherShort;
    }

    public static bool IsNatureRisk(EventNature nature)
    {
        return nature == EventNature.Risk;
    }

    public static bool IsNatureWeather(EventNature nature)
    {
        return nature == EventNature.Weather;
    }

    public static bool IsNatureToBe(EventNature nature)
    {
        return nature == EventNature.ToBe;
    }

    public bool IsRisk() => IsNatureRisk(Nature);
    public bool IsWeather() => IsNatureWeather(Nature);
    public bool IsSeason() => Nature == EventNature.Season;
    public bool IsLucky() => Nature == EventNature.Lucky || Nature == EventNature.ApocalypticLucky;
    public bool IsApocalypse() => Nature == EventNature.Apocalyptic || Nature == EventNature.ApocalypticLucky;
    public bool IsChoice() => isChoice;
    public bool IsMinor => Nature == EventNature.Minor;
    public bool IsBoon => isBoon;
    public bool IsPreventable => preventable && !IsLucky();
    public bool ForcedMortal => forcedMortal;

    /// <summary>
    /// Given in the data, or else read from the nature: lucky ones are good, minor ones minor,
    /// the apocalypse apocalyptic, and a risk that can only come strong is strong.
    /// </summary>
    public EventSeverity Severity
    {
        get
        {
            if (severity != EventSeverity.simple) return severity;
            if (IsLucky()) return EventSeverity.good;
            if (IsMinor) return EventSeverity.minor;
            if (IsApocalypse()) return EventSeverity.apocalyptic;
            if (IsRisk() && minLevel > Config.MAX_EVENT_WRITTEN_STRENGTH / 2) return EventSeverity.strong;
            return EventSeverity.simple;
        }
    }

    public EventDuration Duration => duration;

    /// <summary>
    /// Turns a continuous event lasts; instant ones last none.
    /// </summary>
    public int LastingTurns => IsContinuous(duration) ? Mathf.Max(1, lastingTurns) : 0;

    #endregion

    #region Classes and conditions

    public EventClass GetMainClass()
    {
        return classes.Count > 0 ? classes[0] : null;
    }

    public EventClass GetSecondaryClass()
    {
        return classes.Count > 1 ? classes[1] : null;
    }

    public bool HasMainClass(EventClass eventClass)
    {
        return eventClass != null && GetMainClass() == eventClass;
    }

    public ScaleCondition MainCondition => scaleConditions.Count > 0 ? scaleConditions[0] : null;

    public bool HasSomeScaleConditions()
    {
        return scaleConditions.HasElements();
    }

    public int MinStrength => minStrength;
    public int MinLevel => minLevel;
    public int MaxLevel => maxLevel;
    public bool ShowLevel => showLevel;
    public bool ShowSingleLevel => showSingleLevel;
    public bool CanBeBoss => canBeBoss;
    public bool BossExclusive => bossExclusive;
    public bool CanBeMinor => canBeMinor;
    public MechanicDefinition[] Mechanics => mechanics;

    /// <summary>
    /// The threat the event's parametric values (selection counts, amounts) scale with: the
    /// current threat of its main scale, kept within its levels; 1 when it has no scale.
    /// </summary>
    public int CurrentThreatForParametric
    {
        get
        {
            ScaleCondition cond = MainCondition;
            if (cond == null || cond.scale == null || ScalesHandler.I == null)
                return 1;

            int threat = ScalesHandler.I.ThreatWithBoss(cond.scale, true);
            return Mathf.Clamp(threat, Mathf.Max(1, minLevel), Mathf.Max(1, maxLevel));
        }
    }

    /// <summary>
    /// The danger threshold that an event strength corresponds to: the strength spread over the
    /// whole range of danger.
    /// </summary>
    public static int StrengthToDangerThreshold(int strength)
    {
        if (strength <= 0) return 0;
        return Mathf.CeilToInt(strength * MAX_DANGER_THRESHOLD / (float)Config.MAX_THREAT_FOR_STRENGTH);
    }

    /// <summary>
    /// The event's own requirements, before its logic's constraints: the village must be large
    /// enough, and a demo never sees the events disabled in it.
    /// </summary>
    public bool BaseConstraintsAreValid(out string errorStr)
    {
        errorStr = "";
        if (disableInDemo && GConfig.I.demoEnabled)
        {
            errorStr = "Disabled in demo";
            return false;
        }

        if (requiredMinPips > 0 && Game.I != null && Game.I.pipsHandler != null
            && Game.I.pipsHandler.VillageSize < requiredMinPips)
        {
            errorStr = "Not enough pips (" + requiredMinPips + " required)";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Events belong to the base game unless they name expansions; an expansion's events count
    /// only when one of its expansions is available (ExpansionChecker), as resources do.
    /// </summary>
    public bool MatchesExpansions
    {
        get
        {
            if (!expansions.HasElements()) return true;
            return expansions.Any(e => e != null && ExpansionChecker.HasExpansion(e.Expansion));
        }
    }

    /// <summary>
    /// Whether one of the event's traits stands for the tag.
    /// </summary>
    public bool HasTag(EventTag tag)
    {
        return traits.HasElements() && traits.Any(t => t != null && t.eventTag == tag);
    }

    /// <summary>
    /// What its logic's first selector would take, for the effect texts.
    /// </summary>
    public SelectionResult PotentialSelectionResult
    {
        get { return EventLogicPrefab != null ? EventLogicPrefab.PotentialSelectionResult : new SelectionResult(); }
    }

    public bool IsLocked()
    {
        return !IsUnlocked();
    }

    /// <summary>
    /// The rarity as a weight multiplier: each step of rarity halves the chance.
    /// </summary>
    public float RarityWeight => Mathf.Pow(0.5f, Mathf.Max(0, rarity));

    #endregion

    #region Chain and tags

    public EventDefinition ChainFromEvent => chainFromEvent;
    public bool StartRelativeChainLocked => startRelativeChainLocked;
    public bool WillFateChain => willFateChain;
    public bool FateSeeded => fateSeeded;
    public bool IsDirectChained => directChained;
    public bool CanNextChain => canNextChain;

    public bool HasExclusivePath => chainExclusiveTags != null && !string.IsNullOrEmpty(chainExclusiveTags.root);
    public string PathRoot => chainExclusiveTags != null ? chainExclusiveTags.root : null;
    public string PathBranch => chainExclusiveTags != null ? chainExclusiveTags.branch : null;

    public string[] CurrentTags => currentTags;
    public string[] PrevTags => prevTags;
    public bool PrevTagRequired => prevTagRequired;

    #endregion

    /// <summary>
    /// Per-game data of an event, saved with the EventController: its hotness (positive while hot
    /// after its chain unlocked it, negative while cooling down after it came), whether it came,
    /// and whether its relative chain holds it locked.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int hotness;
        public int arrivedOnce;
        public bool relativeChainLocked;

        public bool HasArrivedOnce => arrivedOnce > 0;

        public void SetHot()
        {
            hotness = GConfig.I.eventHotnessTurns;
        }

        public void SetCold()
        {
            hotness = -GConfig.I.eventCooldownTurns;
        }

        /// <summary>
        /// One turn towards neutral, from either side.
        /// </summary>
        public void UpdateHotness()
        {
            if (hotness > 0) hotness--;
            else if (hotness < 0) hotness++;
        }

        public bool IsChainLocked() => relativeChainLocked;
        public void SetRelativeChainLocked() { relativeChainLocked = true; }
        public void SetRelativeChainUnlocked() { relativeChainLocked = false; }
    }
}
