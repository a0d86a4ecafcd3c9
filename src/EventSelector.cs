/*
 * Defines how an event chooses its targets. EventSelectionFilters narrows a list of event
 * definitions and supplies a name and icon for the filter. EventSelector holds the amount
 * settings: all, a fixed count or a percentage, optionally scaled by the related event's threat
 * level. It turns them into actual counts, minimums, display text and localization keys. The
 * generic subclass adds target lookup and checks that enough possible targets exist.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Cat.Localization;
using UnityEngine;

[Serializable]
public class EventSelectionFilters
{
    [Header("Filters")] public EventDefinition[] onlyWithDefs;
    public EventClass[] onlyWithClass;
    public EventTrait[] onlyWithTraits;
    public bool all;

    public List<EventDefinition> ApplyFilters(List<EventDefinition> events)
    {
        List<EventDefinition> tempList = new List<EventDefinition>();

        foreach (var @event in events)
        {
            if (MatchesFilter(@event))
            {
                tempList.Add(@event);
            }
        }

        return tempList;
    }

    public bool MatchesFilter(EventDefinition e)
    {
        // all bypasses every list. Otherwise each non-empty list must match and empty lists are
        // ignored; with only onlyWithClass set, an event passes when its main class is listed. For
        // traits, one matching trait is enough.
        if (all)
            return true;

        if (ListUtilities.HasElements(onlyWithDefs) && !onlyWithDefs.Contains(e)) return false;

        if (ListUtilities.HasElements(onlyWithClass) && !onlyWithClass.Contains(e.GetMainClass())) return false;

        if (ListUtilities.HasElements(onlyWithTraits) && !onlyWithTraits.Any(e.HasTrait)) return false;

        return true;
    }

    public string PrettyName
    {
        get
        {
            // The name tries classes, then definitions, then traits; Icon tries definitions, then
            // traits, then classes.
            if (all)
                return "ALL";

            if (ListUtilities.HasElements(onlyWithClass))
                return onlyWithClass[0].PrettyName;

            if (ListUtilities.HasElements(onlyWithDefs))
                return onlyWithDefs[0].GetPrettyName();

            if (ListUtilities.HasElements(onlyWithTraits))
                return onlyWithTraits[0].GetPrettyName();

            return "E FILTER TODO";
        }
    }

    public Sprite Icon
    {
        get
        {
            if (all)
                return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.EventDefinition);

            if (ListUtilities.HasElements(onlyWithDefs))
                return onlyWithDefs[0].SpecificIcon;

            if (ListUtilities.HasElements(onlyWithTraits))
                return onlyWithTraits[0].SpecificIcon;

            if (ListUtilities.HasElements(onlyWithClass))
                return onlyWithClass[0].GetBasicSprite();

            return null;
        }
    }
}

public abstract class EventSelector : MonoBehaviour
{
    [Header("Type")] public bool isMain;

    [Header("Amount")] public bool select_all;

    [Range(0, 1)] public float select_percent;
    public bool select_chained;

    public int minTargets;
    public int requiredMinTargets;
    public bool threatBased;
    public bool useThreatForMin;

    public EventLogic _relatedEventLogic;

    /// <summary>
    /// Any positive select_percent makes the selector percentage-based, which NumberText prefers
    /// over select_n.
    /// </summary>
    public bool IsPercentBased
    {
        get { return select_percent > 0; }
    }

    public int SelectionThreat
    {
        // Nature can be none, which is lvl 1. Risk/Nature is lvl 3/4
        // We don't have to check for outcome here, because this selection is only for FULFILLED events
        get { return RelatedEventLogic.eventDefinition.CurrentThreatForParametric; }
    }

    protected EventSelector()
    {
    }

    /// <summary>
    /// Village size above ZERO_SIZE_PIPS raises the percentage by SIZE_FACTOR thousandths per pip.
    /// </summary>
    private static int ZERO_SIZE_PIPS = 15;
    private static int SIZE_FACTOR = 5;

    public float PercentFromFormula(int forcedThreat = -1, bool affectedByVillageSize = true)
    {
        float p = select_percent;

        int level = forcedThreat >= 0 ? forcedThreat : SelectionThreat;
        int mult = MultiplierForThreat(level);
        float result = mult * p;
        
        float BASE = result;

        if (affectedByVillageSize)
        {
            // Example: select_percent 0.05 at level 3 gives 3 * 0.05 = 0.15. A village of 35 adds
            // (35 - 15) * 5 / 1000 = 0.1, scaled by a difficulty modifier of 0.5 (capped at 1) to
            // 0.05, giving 0.2. The cap 0.2 + 0.1 * 3 = 0.5 leaves it at 0.2, and Clamp01 bounds
            // it.
            float perc = (Mathf.Max(0, Game.I.pipsHandler.VillageSize - ZERO_SIZE_PIPS) * SIZE_FACTOR) / 1000f;
            float decrease = Mathf.Min(Game.I.difficultyHandler.DifficultyThreatModifier, 1.0f);

            result += perc * decrease;

            var MAX = 0.2f + 0.1f * level;
            result = Mathf.Min(result, MAX);

            Debug.Log($"[SELECT] BASE IS {BASE} ({mult} * {p}). SIZE INCREASE {perc} DIFF MULT {decrease}. Max based on threat is {MAX}. FINAL RESULT IS {result}");
        }
        else
        {
            Debug.Log($"[SELECT] NO SIZE INCREASE! FINAL RESULT IS {result}");

        }

        return Mathf.Clamp01(result);
    }

    public int FixedFromFormula(int forcedThreat = -1)
    {
        // A negative forcedThreat means the related logic's current threat is used; select_n 2 at
        // threat 3 yields 6.
        int p = select_n;
        int level = forcedThreat >= 0 ? forcedThreat : SelectionThreat;
        int mult = MultiplierForThreat(level);
        
        

        return mult * p;
    }

    public static int MultiplierForThreat(int threat)
    {
        // Threats 0 and 1 map to 1, and 2 through 7 map to themselves; anything above 7 or
        // negative falls to the default of 7.
        int mult;
        switch (threat)
        {
            case 0:
            case 1:
                mult = 1;
                break;
            case 2:
                mult = 2;
                break;
            case 3:
                mult = 3;
                break;
            case 4:
                mult = 4;
                break;
            case 5:
                mult = 5;
                break;
            case 6:
                mult = 6;
                break;
            case 7:
                mult = 7;
                break;
            default:
                mult = 7;
                break;
        }

        return mult;
    }

    public int ActualSelectionN(int threat)
    {
        return threatBased ? FixedFromFormula(threat) : select_n;
    }

    public float ActualSelectionPercent(int threat, bool affectedByVillageSize)
    {
        return threatBased ? PercentFromFormula(threat, affectedByVillageSize) : select_percent;
    }

    public int ActualMinimumTargets(int threat)
    {
        // A threat-based minimum takes the largest of threat, minTargets and MinTargetsConstraint:
        // threat 3, minTargets 1 and constraint 2 give 3.
        if (threatBased)
        {
            var max = Mathf.Max(threat, minTargets);
            return Mathf.Max(MinTargetsConstraint, max);
        }


        return minTargets;
    }

    public int MinTargetsConstraint
    {
        get
        {
            // A zero requiredMinTargets disables the constraint even when useThreatForMin is set.
            // Otherwise required 1, current threat 3 and minTargets 2 give 3.
            if (requiredMinTargets == 0)
                return 0;
            
            if (useThreatForMin && threatBased)
            {
                var max =
                    Mathf.Max(RelatedEventLogic.eventDefinition.CurrentThreatForParametric, minTargets);
                max = Mathf.Max(requiredMinTargets, max);

                return max;
            }

            return requiredMinTargets;
        }
    }
    public virtual Vector3 GetGlobalFxPosition()
    {
        return Vector3.zero;
    }

    #region CHECKERS

    public abstract bool CheckSelectionAvailable();

    public virtual bool TestAddConstraints()
    {
        return false;
    }

    #endregion CHECKERS

    public virtual GameDefinitionType DefinitionType
    {
        get { return GameDefinitionType.NONE; }
    }

    public SelectionResult PotentialSelectionResult
    {
        // Number carries select_n even for percentage or threat-based selectors; TargetsText
        // carries the readable amount.
        get { return new SelectionResult() {TargetsText = NumberText, IsPlural = IsPlural, Number = select_n}; }
    }

    public bool IsPlural
    {
        get
        {
            if (select_all)
                return true;

            if (IsPercentBased)
                return true;

            if (threatBased)
                return true;

            return select_n > 1;
        }
    }

    public virtual string GetFiltersText(bool plural = false)
    {
        return "";
    }

    public virtual string TypeText
    {
        get { return ""; }
    }

    public string NumberText
    {
        get
        {
            // select_percent 0.25 with threatBased gives "25% per Level". In vague mode a
            // percentage uses PercentToText even when threat-based, and the plain text remains
            // only for fixed counts.
            if (select_all)
                return Cat.Localization.LocalizationEngine.GetText("selection_all");

            string text = "";
            if (IsPercentBased)
                text += $"{select_percent * 100}%";
            else
                text += select_n.ToString();

            if (threatBased)
            {
                text += " per Level";
            }

            if (GConfig.I.VagueSelectionValues)
            {
                if (IsPercentBased)
                    return EventEffect.PercentToText(select_percent);
                if (threatBased)
                {
                    return EventEffect.TextForVagueThreat(select_percent, select_n);
                }

                return text;
            }

            return text;
        }
    }

    public virtual string[] TooltipParams { get; set; }

    public string Key
    {
        get
        {
            // The key follows the concrete class name, with "_N" appended when plural; TooltipKey
            // and TooltipText prefix it with "tp_".
            string key = "event_selector_" + GetType().Name.ToLower();
            if (IsPlural) key += "_N";

            return key;
        }
    }

    public string TooltipKey
    {
        get { return "tp_" + Key; }
    }

    public string TooltipText
    {
        get { return LocalizationEngine.GetText("tp_" + Key, TooltipParams); }
    }

    public EventLogic RelatedEventLogic
    {
        get
        {
            // Looked up once and cached: first on this object, then on its ancestors including
            // inactive ones. An EventLogic is expected on one of them.
            if (ObjectUtils.IsNull(_relatedEventLogic))
            {
                _relatedEventLogic = GetComponent<EventLogic>();
            }

            if (ObjectUtils.IsNull(_relatedEventLogic))
            {
                _relatedEventLogic = GetComponentsInParent<EventLogic>(true)[0];
            }

            return _relatedEventLogic;
        }

        set { _relatedEventLogic = value; }
    }

    public int select_n = 1;
}

public abstract class EventSelector<T> : EventSelector
{
    public abstract List<T> Select(bool checkOnly);

    public override bool CheckSelectionAvailable()
    {
        // Compares against MinTargetsConstraint rather than ActualMinimumTargets, so a zero
        // constraint passes even with no targets.
        return GetPossibleTargets().Count >= MinTargetsConstraint;
    }

    public abstract List<T> GetPossibleTargets();
}
