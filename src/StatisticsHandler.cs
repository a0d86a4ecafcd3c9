using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one StatisticInstance per scope, type and parameter (created when first asked for) and
/// answers their values. Counters (N_ types) are raised by Increment and Decrement in both
/// scopes, each for its parameter and, when it has one, for the TOTAL_PARAMETER entry; the Game scope's counters
/// are written to the stats save (Game.I.saveSystemStats) under GetKey, so they are stored with
/// the profile and come back when the game is loaded (LoadStatistics). Computed types (C_)
/// read the live state.
/// </summary>
public class StatisticsHandler : MonoBehaviour, IClearable
{
    public static bool VERBOSE = false;

    private const string KEY_PREFIX = "stat";
    private const char KEY_SEPARATOR = ':';
    /// <summary>
    /// The keys of the Game scope written to the stats save, so a new story can zero them all.
    /// </summary>
    private const string SAVED_KEYS_KEY = "stat_keys";

    [Serializable]
    private class SavedKeys
    {
        public List<string> keys = new List<string>();
    }

    private readonly Dictionary<string, StatisticInstance> instancesByKey = new Dictionary<string, StatisticInstance>();

    /// <summary>
    /// Set by Clear: the next story is either loaded (LoadStatistics) or new. A counter raised
    /// while no load came first belongs to a new story, whose stored counters then start at 0.
    /// </summary>
    private bool storyPending = true;

    private float playedSeconds;
    private bool researchHooked;

    #region Keys

    /// <summary>
    /// "stat:scope:type:parameter", e.g. "stat:Game:N_EVENTS_ARRIVED:total". The parameter comes
    /// last, so it may hold any character.
    /// </summary>
    public static string GetKey(StatisticInstance instance)
    {
        return GetKey(instance.scope, instance.type, instance.parameter);
    }

    private static string GetKey(StatisticScope scope, StatisticType type, string parameter)
    {
        return $"{KEY_PREFIX}{KEY_SEPARATOR}{scope}{KEY_SEPARATOR}{type}{KEY_SEPARATOR}{parameter ?? ""}";
    }

    private static bool TryParseKey(string key, out StatisticScope scope, out StatisticType type, out string parameter)
    {
        scope = default(StatisticScope);
        type = default(StatisticType);
        parameter = "";

        if (string.IsNullOrEmpty(key))
        {
            return false;
        }

        string[] parts = key.Split(new[] { KEY_SEPARATOR }, 4);
        if (parts.Length != 4 || parts[0] != KEY_PREFIX)
        {
            return false;
        }

        parameter = parts[3];
        return EnumUtils.TryParseSilent(parts[1], out scope) && EnumUtils.TryParseSilent(parts[2], out type);
    }

    #endregion

    #region Instances

    /// <summary>
    /// The instance of a statistic, created on first use. A counter of the Game scope starts from
    /// the stats save, unless a new story is starting.
    /// </summary>
    public StatisticInstance GetStatisticInstance(StatisticScope scope, StatisticType type, string parameter)
    {
        if (parameter == null)
        {
            parameter = "";
        }

        string key = GetKey(scope, type, parameter);
        if (instancesByKey.TryGetValue(key, out StatisticInstance instance))
        {
            return instance;
        }

        instance = new StatisticInstance(scope, type, parameter, IsCounted(type));
        instancesByKey[key] = instance;

        if (IsStored(instance) && !storyPending)
        {
            instance.LoadValue();
        }

        return instance;
    }

    public StatisticInstance GetTotalStatisticInstance(StatisticScope scope, StatisticType type)
    {
        return GetStatisticInstance(scope, type, StatisticInstance.TOTAL_PARAMETER);
    }

    /// <summary>
    /// True for the key of any statistic there can be (as written by GetKey), created or not.
    /// </summary>
    public bool HasStatisticInstanceByKey(string key)
    {
        return instancesByKey.ContainsKey(key) || TryParseKey(key, out _, out _, out _);
    }

    public StatisticInstance GetStatisticInstanceByKey(string key)
    {
        if (instancesByKey.TryGetValue(key, out StatisticInstance instance))
        {
            return instance;
        }

        if (!TryParseKey(key, out StatisticScope scope, out StatisticType type, out string parameter))
        {
            Debug.LogWarning($"Not a statistic key: {key}");
            return null;
        }

        return GetStatisticInstance(scope, type, parameter);
    }

    /// <summary>
    /// N_ types are counters; C_ types are computed from the game state.
    /// </summary>
    private static bool IsCounted(StatisticType type)
    {
        return type.ToString().StartsWith("N_", StringComparison.Ordinal);
    }

    private static bool IsStored(StatisticInstance instance)
    {
        return instance.isSaveLoaded && instance.scope == StatisticScope.Game;
    }

    #endregion

    #region Values

    public int GetValue(StatisticScope scope, StatisticType type, string parameter)
    {
        return GetStatisticInstance(scope, type, parameter).GetValue();
    }

    /// <summary>
    /// The value as a percentage (0-100) of the statistic's maximum; 0 when it has none.
    /// </summary>
    public float GetPercent(StatisticScope scope, StatisticType type, string parameter)
    {
        StatisticInstance instance = GetStatisticInstance(scope, type, parameter);
        float max = instance.GetMaxValue();
        if (max <= 0)
        {
            return 0;
        }

        return instance.GetValue() * 100f / max;
    }

    public void Increment(StatisticType type)
    {
        Increment(type, "", 1);
    }

    public void Increment(StatisticType type, int amount)
    {
        Increment(type, "", amount);
    }

    public void Increment(StatisticType type, string parameter)
    {
        Increment(type, parameter, 1);
    }

    /// <summary>
    /// Adds amount to the counter in both scopes, for the parameter and, when there is one (not
    /// empty, not the total itself), for the TOTAL_PARAMETER entry too. Nothing is counted while a
    /// game loads.
    /// </summary>
    public void Increment(StatisticType type, string parameter, int amount)
    {
        if (!IsCounted(type))
        {
            Debug.LogWarning($"Statistic {type} is computed, not counted");
            return;
        }

        // What a load rebuilds is not counted again; the loaded counters come from the save.
        if (IsLoading())
        {
            return;
        }

        if (storyPending)
        {
            StartNewStory();
        }

        if (parameter == null)
        {
            parameter = "";
        }

        foreach (var scope in new[] { StatisticScope.Current, StatisticScope.Game })
        {
            Add(GetStatisticInstance(scope, type, parameter), amount);
            if (parameter != StatisticInstance.TOTAL_PARAMETER && parameter != "")
            {
                Add(GetTotalStatisticInstance(scope, type), amount);
            }
        }
    }

    public void Decrement(StatisticType type, string parameter, int amount)
    {
        Increment(type, parameter, -amount);
    }

    private void Add(StatisticInstance instance, int amount)
    {
        instance.SetValue(instance.GetValue(true) + amount);
        if (IsStored(instance))
        {
            instance.SaveValue();
            RememberKey(instance.GetKey());
        }

        if (VERBOSE)
        {
            Debug.Log($"Statistic {instance} = {instance.GetValue(true)}");
        }
    }

    private static bool IsLoading()
    {
        return Game.I != null && Game.I.IsCurrentlyLoading;
    }

    #endregion

    #region Save & Load

    /// <summary>
    /// Reads the counters of the scope back from the stats save (the Game scope when a game is
    /// loaded); the story in play is then the loaded one.
    /// </summary>
    public void LoadStatistics(StatisticScope scope)
    {
        if (scope == StatisticScope.Game)
        {
            storyPending = false;
        }

        foreach (var instance in instancesByKey.Values)
        {
            if (instance.scope == scope && IsStored(instance))
            {
                instance.LoadValue();
            }
        }
    }

    /// <summary>
    /// A new story: its stored counters start at 0, in memory and in the stats save.
    /// </summary>
    private void StartNewStory()
    {
        storyPending = false;

        ISaveSystem saveSystem = Game.I.saveSystemStats;
        SavedKeys savedKeys = saveSystem.GetSerializedOrNew<SavedKeys>(SAVED_KEYS_KEY);
        foreach (var key in savedKeys.keys)
        {
            saveSystem.SetInt(key, 0);
        }

        foreach (var instance in instancesByKey.Values)
        {
            if (instance.isSaveLoaded)
            {
                instance.SetValue(0);
            }
        }
    }

    private void RememberKey(string key)
    {
        ISaveSystem saveSystem = Game.I.saveSystemStats;
        SavedKeys savedKeys = saveSystem.GetSerializedOrNew<SavedKeys>(SAVED_KEYS_KEY);
        if (!savedKeys.keys.Contains(key))
        {
            savedKeys.keys.Add(key);
            saveSystem.SetSerialized(SAVED_KEYS_KEY, savedKeys);
        }
    }

    /// <summary>
    /// The story in play is dropped (Game.ClearGame): every counter goes back to 0 in memory; the
    /// stats save keeps its values until the next story proves new (or is loaded).
    /// </summary>
    public void Clear()
    {
        storyPending = true;
        playedSeconds = 0;

        foreach (var instance in instancesByKey.Values)
        {
            if (instance.isSaveLoaded)
            {
                instance.SetValue(0);
            }
        }
    }

    #endregion

    #region Counted by the handler

    /// <summary>
    /// Research completions and the minutes of play are counted here; the other counters are
    /// raised where they happen.
    /// </summary>
    private void Update()
    {
        if (Game.I == null)
        {
            return;
        }

        if (!researchHooked && Game.I.researchHandler != null)
        {
            Game.I.researchHandler.onResearchCompleted += OnResearchCompleted;
            researchHooked = true;
        }

        if (!Game.I.IsPlayTime())
        {
            return;
        }

        playedSeconds += Time.unscaledDeltaTime;
        while (playedSeconds >= 60f)
        {
            playedSeconds -= 60f;
            Increment(StatisticType.N_MINUTES_PLAYED);
        }
    }

    /// <summary>
    /// Counted without a parameter: the score reads the research unlocks under "".
    /// </summary>
    private void OnResearchCompleted(BuildingDefinition def)
    {
        Increment(StatisticType.N_BUILDINGS_RESEARCHED);
    }

    private void OnDestroy()
    {
        if (researchHooked && Game.I != null && Game.I.researchHandler != null)
        {
            Game.I.researchHandler.onResearchCompleted -= OnResearchCompleted;
        }
    }

    #endregion
}
