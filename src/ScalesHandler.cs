using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scales of the world: one balance per scale. A scale's value is what its gems make: the
/// raising (bad) gems the village holds minus the lowering (good) ones; its threat is that value
/// spread over the threat levels (plus one level while a boss comes); its target is where the
/// chosen scenario wants it on a day of the game. Events change the scales through their gems.
/// </summary>
public class ScalesHandler : MonoSingleton<ScalesHandler>
{
    /// <summary>
    /// When set, a scale's threat counts as attack gems in the next turn's gains.
    /// </summary>
    public static bool ATTACK_GEMS_PRODUCED_BY_THREAT = true;

    /// <summary>
    /// A course of the scales over a game: the class of its first (bootstrap) event and where each
    /// scale's target goes; a scale without parameters rises steadily from its start to the top.
    /// </summary>
    [Serializable]
    public class ScaleScenario
    {
        public EventClass BootstrapClass;
        public List<ScaleTargetValueParameters> targets = new List<ScaleTargetValueParameters>();
    }

    public List<ScaleScenario> scenarios = new List<ScaleScenario>();
    public int chosenScenarioIndex;

    private List<ScaleBalance> allBalances;
    private readonly HashSet<ScaleDefinition> affectedByEvent = new HashSet<ScaleDefinition>();

    #region Balances

    public List<ScaleBalance> AllBalances
    {
        get
        {
            if (allBalances == null)
            {
                allBalances = new List<ScaleBalance>();
                foreach (var def in DataLoader.LoadAllScaleDefinitions())
                {
                    allBalances.Add(new ScaleBalance(def));
                }
            }
            return allBalances;
        }
    }

    /// <summary>
    /// The scales that bring the game's events: those whose event class is a gameplay one (not
    /// "any", not fixed like the seasons' classes, not informational).
    /// </summary>
    public List<ScaleDefinition> GameplayScales
    {
        get
        {
            List<ScaleDefinition> list = new List<ScaleDefinition>();
            List<ScaleBalance> balances = AllBalances;
            for (int i = 0; i < balances.Count; i++)
            {
                ScaleDefinition def = balances[i].scale;
                EventClass ec = def != null ? def.eventClass : null;
                if (ec != null && !ec.isAny && !ec.isFixed && !ec.isInformational)
                    list.Add(def);
            }
            return list;
        }
    }

    public ScaleBalance GetBalance(ScaleDefinition scale)
    {
        List<ScaleBalance> balances = AllBalances;
        for (int i = 0; i < balances.Count; i++)
        {
            if (balances[i].scale == scale)
                return balances[i];
        }
        for (int i = 0; i < balances.Count; i++)
        {
            if (scale != null && balances[i].scale != null && balances[i].scale.ID == scale.ID)
                return balances[i];
        }

        Debug.LogError("No balance for scale " + (scale != null ? scale.name : "null"));
        return new ScaleBalance(scale);
    }

    public bool ScaleWasAffectedByEvent(ScaleDefinition scale)
    {
        return scale != null && affectedByEvent.Contains(scale);
    }

    public void SetScaleEffectedByEvent(ScaleDefinition scale, bool affected)
    {
        if (scale == null) return;
        if (affected) affectedByEvent.Add(scale);
        else affectedByEvent.Remove(scale);
    }

    #endregion

    #region Scenario

    public ScaleScenario chosenScenario
    {
        get
        {
            EnsureScenarios();
            return scenarios[Mathf.Clamp(chosenScenarioIndex, 0, scenarios.Count - 1)];
        }
    }

    public void ForceScenarioIndex(int index)
    {
        EnsureScenarios();
        chosenScenarioIndex = Mathf.Clamp(index, 0, scenarios.Count - 1);
    }

    private void EnsureScenarios()
    {
        if (scenarios.Count > 0) return;

        List<ScaleDefinition> gameplay = GameplayScales;
        scenarios.Add(new ScaleScenario
        {
            BootstrapClass = gameplay.Count > 0 ? gameplay[0].eventClass : null,
        });
    }

    private ScaleTargetValueParameters TargetParametersFor(ScaleDefinition scale)
    {
        List<ScaleTargetValueParameters> targets = chosenScenario.targets;
        for (int i = 0; i < targets.Count; i++)
        {
            if (targets[i].scaleDef == scale)
                return targets[i];
        }
        return null;
    }

    #endregion

    #region New game

    /// <summary>
    /// A new game: a scenario is chosen, every scale with an event class is enabled, none was
    /// touched by an event, and each scale's gems are set to its start threat.
    /// </summary>
    public void InitialiseNewGameStart()
    {
        EnsureScenarios();
        chosenScenarioIndex = scenarios.Count > 1 ? CRandom.I.IntControlled(0, scenarios.Count) : 0;
        affectedByEvent.Clear();

        foreach (var balance in AllBalances)
        {
            balance.saveData = new ScaleBalanceSaveData();
            balance.saveData.Enabled = balance.scale != null && balance.scale.eventClass != null;
            if (balance.scale != null)
                ForceValue(balance.scale, ThreatToAttackValue(balance.scale.StartThreat));
        }
    }

    /// <summary>
    /// Puts every gameplay scale at its target of a day (tests and forced starts).
    /// </summary>
    public void ForceScalesAtThreatTarget(int day)
    {
        foreach (var scale in GameplayScales)
        {
            ForceValue(scale, GetScaleTargetValue(scale, day));
        }
    }

    private void ForceValue(ScaleDefinition scale, int value)
    {
        ResourceType rising = scale.GetGem(false);
        ResourceType lowering = scale.GetGem(true);
        if (rising != null) Game.I.resourcesHandler.ForceTo(rising, Mathf.Max(0, value));
        if (lowering != null) Game.I.resourcesHandler.ForceTo(lowering, Mathf.Max(0, -value));
    }

    #endregion

    #region Values

    /// <summary>
    /// The gems of the scale the village makes each turn (its buildings' production and states):
    /// the lowering ones (its protection) or the raising ones (its danger). display asks for the
    /// total as shown, which is the same count.
    /// </summary>
    public int GetTotGemValue(ScaleDefinition scale, bool forLowering = false, bool display = false)
    {
        if (scale == null || Game.I == null || Game.I.buildingsHandler == null) return 0;

        int total = 0;
        List<Building> buildings = Game.I.buildingsHandler.AllBuildings();
        for (int i = 0; i < buildings.Count; i++)
        {
            if (buildings[i] != null)
                total += buildings[i].GetTotGemsForScale(scale, forLowering);
        }
        return total;
    }

    /// <summary>
    /// The gems of the scale the village holds now (raising or lowering ones).
    /// </summary>
    public int GetHeldGems(ScaleDefinition scale, bool forLowering)
    {
        if (scale == null) return 0;
        ResourceType gem = scale.GetGem(forLowering);
        if (gem == null) return 0;
        return Game.I.resourcesHandler.GetCurrentResourceValueForType(gem);
    }

    /// <summary>
    /// The scale's value: the raising gems held minus the lowering ones (with what the next turn
    /// makes, when asked), never below the scale's minimum (nor below zero when positiveOnly).
    /// </summary>
    public int GetRawValue(ScaleDefinition scale, bool positiveOnly = false, bool withNextTurn = false)
    {
        if (scale == null) return 0;
        int value = GetHeldGems(scale, false) - GetHeldGems(scale, true);
        if (withNextTurn)
            value += GetTotGemValue(scale, false) - GetTotGemValue(scale, true);
        value = Mathf.Max(scale.Min, value);
        return positiveOnly ? Mathf.Max(0, value) : value;
    }

    /// <summary>
    /// The scale's value as its flow made it, before the lowering gems count.
    /// </summary>
    public int GetFlowOnlyValue(ScaleDefinition scale)
    {
        return GetHeldGems(scale, false);
    }

    /// <summary>
    /// The value including what works against the village (the raising gems), whatever the
    /// lowering ones take off.
    /// </summary>
    public int GetRawAndCounterProductiveValue(ScaleDefinition scale)
    {
        return Mathf.Max(GetRawValue(scale, true), GetHeldGems(scale, false));
    }

    /// <summary>
    /// The value the scenario wants the scale at on a day (today when negative): the target
    /// percent of the top value.
    /// </summary>
    public int GetScaleTargetValue(ScaleDefinition scale, int day = -1)
    {
        if (scale == null) return 0;
        ScaleTargetValueParameters pars = TargetParametersFor(scale);
        float percent;
        if (pars != null)
        {
            percent = pars.Evaluate(day);
        }
        else
        {
            int d = day >= 0 ? day : Game.CurrentDay;
            float start = scale.StartThreat / (float)Config.MAX_THREAT_FOR_STRENGTH;
            percent = Mathf.Lerp(start, 1f, YearController.PercentDayTotalGameFromAbsDay(d, true));
        }
        return Mathf.RoundToInt(percent * Config.MAX_SCALE_VALUE);
    }

    #endregion

    #region Threat

    public int ThreatFromValue(int value)
    {
        if (value <= 0) return 0;
        int threat = Mathf.CeilToInt(value * Config.MAX_THREAT_FOR_STRENGTH / (float)Config.MAX_SCALE_VALUE);
        return Mathf.Clamp(threat, 0, Config.MAX_THREAT_FOR_STRENGTH);
    }

    /// <summary>
    /// The value (in gems) a threat level stands for: the least value that reaches it.
    /// </summary>
    public int ThreatToAttackValue(int threat)
    {
        if (threat <= 0) return 0;
        return Mathf.FloorToInt((threat - 1) * Config.MAX_SCALE_VALUE / (float)Config.MAX_THREAT_FOR_STRENGTH) + 1;
    }

    /// <summary>
    /// The scale's threat level, one more while a boss of its class is about to come (within the
    /// boss prediction turns).
    /// </summary>
    public int ThreatWithBoss(ScaleDefinition scale, bool withBoss = true)
    {
        if (scale == null) return 0;
        int threat = ThreatFromValue(GetRawValue(scale, true));
        if (withBoss && IsBossComing(scale))
            threat += GConfig.I.BossStrengthMod;
        return Mathf.Min(threat, Config.MAX_THREAT_FOR_STRENGTH);
    }

    private bool IsBossComing(ScaleDefinition scale)
    {
        EventController ec = Game.I != null ? Game.I.eventController : null;
        if (ec == null || ec.nextPredictionsList == null) return false;

        foreach (var p in ec.nextPredictionsList)
        {
            if (p != null && p.Boss && p.turnsBeforeArrival <= GConfig.BossPredictionTurns && p.ScaleDef == scale)
                return true;
        }
        return false;
    }

    /// <summary>
    /// What the village holds against an event of the scale: the lowering gems for a lucky one
    /// (protection), the raising ones otherwise (danger).
    /// </summary>
    public int GetDangerOrProtectionValue(ScaleDefinition scale, EventPrediction prediction, bool lucky)
    {
        return GetHeldGems(scale, lucky);
    }

    /// <summary>
    /// The strength an event of the scale comes with: the threat of the scale (or, for a lucky
    /// one, of its protection), with the prediction's modifier (a boss's bonus is that modifier,
    /// as in EventController.ComputeScaleThreat), within the threat levels.
    /// </summary>
    public int StrengthMeasuredFromDangerOrThreat(ScaleDefinition scale, EventPrediction prediction, bool lucky, bool estimate = false)
    {
        int strength = lucky
            ? ThreatFromValue(GetDangerOrProtectionValue(scale, prediction, true))
            : ThreatWithBoss(scale, false);

        if (prediction != null && prediction.saveData != null)
            strength += prediction.saveData.StrengthMod;

        return Mathf.Clamp(strength, lucky ? 0 : 1, Config.MAX_THREAT_FOR_STRENGTH);
    }

    /// <summary>
    /// The days on which each gameplay scale's target threat goes up a level.
    /// </summary>
    public Dictionary<ScaleDefinition, List<int>> GetScaleThreatScenarioTicks()
    {
        Dictionary<ScaleDefinition, List<int>> ticks = new Dictionary<ScaleDefinition, List<int>>();
        int total = YearController.TotalTurns;
        foreach (var scale in GameplayScales)
        {
            List<int> days = new List<int>();
            int previous = ThreatFromValue(GetScaleTargetValue(scale, 0));
            for (int day = 1; day <= total; day++)
            {
                int threat = ThreatFromValue(GetScaleTargetValue(scale, day));
                if (threat > previous)
                    days.Add(day);
                previous = threat;
            }
            ticks[scale] = days;
        }
        return ticks;
    }

    #endregion

    #region Changes

    /// <summary>
    /// An event's change to a scale: raising gems for a bad change, lowering ones for a lucky
    /// (or negative) one; the scale is marked as touched by an event.
    /// </summary>
    public void ApplyScaleChange(ScaleChange change, int multiplier, Transform from)
    {
        if (change == null || change.scale == null) return;

        int amount = Mathf.Abs(change.value * multiplier);
        if (amount == 0) return;

        bool lowering = change.lucky || change.value < 0;
        ResourceType gem = change.scale.GetGem(lowering);
        if (gem == null)
        {
            Debug.LogWarning("No gem for scale " + change.scale.name);
            return;
        }

        GenerateGems(amount, gem, from, false);
        SetScaleEffectedByEvent(change.scale, true);
    }

    /// <summary>
    /// Adds gems of a scale to the village.
    /// </summary>
    public void GenerateGems(int amount, ResourceType gemType, Transform from, bool silent)
    {
        if (gemType == null || amount <= 0) return;
        Game.I.resourcesHandler.Add(gemType, amount, true);
        if (!silent && gemType.scale != null)
            SetScaleEffectedByEvent(gemType.scale, true);
    }

    /// <summary>
    /// Does nothing: the changes made during an event's appearance are applied as they are made.
    /// </summary>
    public void CommitLaterModifications()
    {
    }

    #endregion
}
