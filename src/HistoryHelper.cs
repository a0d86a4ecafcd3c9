/*
 * Records a value series for each tracked statistic and text logs of game happenings, one row per
 * step, then writes them to JSON and CSV files and into the game save. StartHistory chooses which
 * statistic instances are tracked and subscribes to game events that fill the text logs. Each
 * StepHistory call appends one value to every series and one piece to eventsHistory. The size of
 * eventsHistory is therefore the shared step counter, and AddToHistory uses it to place each text
 * item in the row of the step that follows it. SaveHistory packs everything into SavedHistoryData,
 * and LoadHistory rebuilds the lists and the dictionary from that object by statistic key.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class HistoryHelper : MonoSingleton<HistoryHelper>
{
    #region Save data declaration

    /// <summary>
    /// Serialized snapshot. It is written to the timestamped JSON file and stored in the game save
    /// under "history". LoadHistory replaces the whole object, so StartHistoryDay is restored along
    /// with the logs.
    /// </summary>
    [System.Serializable]
    private class SavedHistoryData
    {
        /// <summary>
        /// Set to the current day when StartHistory runs on a fresh game. AddToHistory adds the row
        /// index to it to date the padding entries.
        /// </summary>
        public int StartHistoryDay;

        public GameEventHistoryPiece[] eventsHistory = new GameEventHistoryPiece[0];
        public GameEventHistoryPiece[] buildingsHistory = new GameEventHistoryPiece[0];

        public GameEventHistoryPiece[] meaningfulChoicesHistory = new GameEventHistoryPiece[0];
        public GameEventHistoryPiece[] meaningfulEventsHistory = new GameEventHistoryPiece[0];

        public StatisticHistoryPiece[] statisticsHistory = new StatisticHistoryPiece[0];
    }

    /// <summary>
    /// One row of a text log: the day it belongs to and the text gathered for it, with each item
    /// followed by " - ".
    /// </summary>
    [System.Serializable]
    public class GameEventHistoryPiece
    {
        public int day;
        public string str;

        public GameEventHistoryPiece(int day, string str)
        {
            this.day = day;
            this.str = str;
        }
    }

    /// <summary>
    /// One tracked statistic as saved. LoadHistory uses the key from StatisticInstance.GetKey to
    /// find the instance again, and values holds one entry per StepHistory call since tracking
    /// began.
    /// </summary>
    [System.Serializable]
    public class StatisticHistoryPiece
    {
        public string key;
        public float[] values;
    }

    #endregion

    /// <summary>
    /// Value series per statistic instance. StepHistory appends to every list in the same call, so
    /// lists registered together stay the same length.
    /// </summary>
    private Dictionary<StatisticInstance, List<float>> valuedHistoriesDict = new Dictionary<StatisticInstance, List<float>>();

    /// <summary>
    /// StepHistory adds one piece per call, so Count is the number of steps recorded. AddToHistory
    /// uses it as the row index.
    /// </summary>
    private List<GameEventHistoryPiece> eventsHistory = new List<GameEventHistoryPiece>();
    private List<GameEventHistoryPiece> buildingsHistory = new List<GameEventHistoryPiece>();

    private List<GameEventHistoryPiece> meaningfulChoicesHistory = new List<GameEventHistoryPiece>();
    private List<GameEventHistoryPiece> meaningfulEventsHistory = new List<GameEventHistoryPiece>();

    /// <summary>
    /// Last event announced since the previous step. Each onEventIncoming call overwrites it, so
    /// only the last of several events between two steps is logged; StepHistory clears it after
    /// use.
    /// </summary>
    private GameElementDefinition latestEvent;

    private SavedHistoryData savedHistoryData = new SavedHistoryData();

    private static bool SAVE_TO_FILE = false;
    
    public bool SAVE_HISTORY => GConfig.I.enableHistorySaving;
    public bool SEND_HISTORY => GConfig.I.enableHistorySending;

    /// <summary>
    /// Stored inside savedHistoryData, so the value is serialized with the history and restored by
    /// LoadHistory.
    /// </summary>
    public int StartHistoryDay { 
        get => savedHistoryData.StartHistoryDay;
        set => savedHistoryData.StartHistoryDay = value;
    }

    /// <summary>
    /// With isLoading false, the start day is reset to the current day and every series and log is
    /// emptied. With isLoading true, data restored by LoadHistory is kept, because the private
    /// overload only adds lists for instances not yet present. TOTAL_PARAMETER selects the
    /// aggregate instances.
    /// </summary>
    public void StartHistory(bool isLoading)
    {
        if (!SAVE_HISTORY )
            return;

        if(valuedHistoriesDict == null)
            valuedHistoriesDict = new Dictionary<StatisticInstance, List<float>>();

        if (!isLoading) {
            StartHistoryDay = Game.CurrentDay;
            valuedHistoriesDict.Clear();
            eventsHistory.Clear();
            buildingsHistory.Clear();
            meaningfulChoicesHistory.Clear();
            meaningfulEventsHistory.Clear();
        }

        foreach (ResourceType type in DefinitionsHelper.GetAllDefinitions<ResourceType>())
        {
            StartHistory(StatisticScope.Current, StatisticType.C_RESOURCES_CURRENT, type.UNIQUE_ENTITY_ID);
        }

        foreach (CreatureDefinition type in DefinitionsHelper.GetAllDefinitions<CreatureDefinition>())
        {
            StartHistory(StatisticScope.Current, StatisticType.C_CREATURES_CURRENT, type.UNIQUE_ENTITY_ID);
        }

        foreach (BuildingDefinition type in DefinitionsHelper.GetAllDefinitions<BuildingDefinition>())
        {
            StartHistory(StatisticScope.Current, StatisticType.C_BUILDINGS_CURRENT, type.UNIQUE_ENTITY_ID);
        }

        StartHistory(StatisticScope.Current, StatisticType.C_RESOURCES_CURRENT, StatisticInstance.TOTAL_PARAMETER);
        StartHistory(StatisticScope.Current, StatisticType.C_BUILDINGS_CURRENT, StatisticInstance.TOTAL_PARAMETER);
        StartHistory(StatisticScope.Current, StatisticType.C_CREATURES_CURRENT, StatisticInstance.TOTAL_PARAMETER);
        StartHistory(StatisticScope.Current, StatisticType.C_PIPS_CURRENT, StatisticInstance.TOTAL_PARAMETER);
        StartHistory(StatisticScope.Current, StatisticType.C_PIP_SS_CURRENT, StatisticInstance.TOTAL_PARAMETER);
        StartHistory(StatisticScope.Current, StatisticType.C_TERRAINS_FREE, StatisticInstance.TOTAL_PARAMETER);

        foreach (EventDefinition eventDef in DefinitionsHelper.GetAllDefinitions<EventDefinition>(GameDefinitionType.EventDefinition, false, false))
        {
            if (eventDef != null)
                StartHistory(StatisticScope.Game, StatisticType.N_EVENTS_ARRIVED, eventDef.UNIQUE_ENTITY_ID);
        }

        StartHistory(StatisticScope.Game, StatisticType.N_EVENTS_ARRIVED, StatisticInstance.TOTAL_PARAMETER);
        StartHistory(StatisticScope.Game, StatisticType.N_MINUTES_PLAYED, "");

        // The handlers added here write into the lists cleared above, indexed by the current
        // eventsHistory count.
        StartEventHistory();
        StartBuildingsHistory();
        StartMeaningfulHistory();
    }

    public void StopHistory()
    {
        if (!SAVE_HISTORY)
            return;

        // Mailing is requested only when the config asks for it at game end and turn 3 has been
        // reached. SaveHistory also requires SEND_HISTORY before sending.
        SaveHistory(GConfig.I.autoSendStatsAtEnd && Game.CurrentTurn >= 3);
    }

    /// <summary>
    /// The day argument only dates the events piece. Statistic values are sampled from each
    /// instance's GetValue at call time.
    /// </summary>
    public void StepHistory(int day)
    {
        if (!SAVE_HISTORY)
            return;

        if (valuedHistoriesDict == null)
        {
            Debug.LogWarning("NULL histories dict");

            return;
        }

        // A save-loaded instance reports its stored int, and others compute the value live (see
        // StatisticInstance.GetValue).
        foreach (StatisticInstance instance in valuedHistoriesDict.Keys)
        {
            valuedHistoriesDict[instance].Add(instance.GetValue());
        }

        // A piece is added even when no event arrived (its text is then empty), which keeps
        // eventsHistory the same length as the value series.
        eventsHistory.Add(new GameEventHistoryPiece(day, latestEvent != null ? latestEvent.name : ""));

        latestEvent = null;
    }


    #region Initialization

    /// <summary>
    /// A null instance from the statistics handler is only logged. An existing list is never
    /// replaced, so repeating the call for the same instance keeps its recorded values.
    /// </summary>
    private void StartHistory(StatisticScope scope, StatisticType type, string parameter)
    {
        StatisticInstance instance = Game.I.statisticsHandler.GetStatisticInstance(scope, type, parameter);

        if (instance == null) {
            Debug.LogWarning($"No history pair could be generated for {scope}-{type}-{parameter}");
            return;
        }
        if (!valuedHistoriesDict.ContainsKey(instance))
        {
            valuedHistoriesDict[instance] = new List<float>();
        }
    }

    /// <summary>
    /// The handler only remembers the definition; StepHistory reads it and clears it.
    /// </summary>
    private void StartEventHistory()
    {
        Game.I.eventController.onEventIncoming += (EventDefinition def) => { latestEvent = def; };
    }

    private void StartBuildingsHistory()
    {
        Game.I.buildingsHandler.onBuildingBuilt += (BuildingDefinition def) => { AddToHistory(buildingsHistory, def.name); };
    }

    /// <summary>
    /// Built buildings, incoming events and completed research go to the events log, and started
    /// research goes to the choices log. Each item gets a verb suffix.
    /// </summary>
    private void StartMeaningfulHistory()
    {
        Game.I.buildingsHandler.onBuildingBuilt += (BuildingDefinition def) => { AddToHistory(meaningfulEventsHistory, def.name + " built"); };
        Game.I.eventController.onEventIncoming += (EventDefinition def) => { AddToHistory(meaningfulEventsHistory, def.name + " incoming"); };

        Game.I.researchHandler.onResearchStarted += (BuildingDefinition def) => { AddToHistory(meaningfulChoicesHistory, def.name + " started"); };
        Game.I.researchHandler.onResearchCompleted += (BuildingDefinition def) => { AddToHistory(meaningfulEventsHistory, def.name + " completed"); };
    }

    /// <summary>
    /// The list is indexed by step, as the statistics are: an item goes with the next step's values.
    /// Gaps are padded with empty entries so history[day] exists, and several items on the same
    /// day are joined with " - ".
    /// </summary>
    private void AddToHistory(List<GameEventHistoryPiece> history, string s)
    {
        // Example: after 3 steps the index is 3. If the list holds 1 piece, rows 1, 2 and 3 are
        // added, dated StartHistoryDay+1 to +3, and the text lands in row 3. The CSV shows that
        // row under Day 4.
        int day = eventsHistory.Count;

        if (day < 0)
            return;

        while (day >= history.Count)
        {
            history.Add(new GameEventHistoryPiece(StartHistoryDay + history.Count, ""));
        }

        // Items on the same row accumulate, so two items read "A built - B incoming - ".
        history[day].str += s + " - ";
    }
    #endregion

    #region Save & Load
    /// <summary>
    /// Skipped when saving is disabled or nothing is tracked. The empty-dictionary check also means
    /// statisticsHistory[0], read below for the CSV row count, exists.
    /// </summary>
    public void SaveHistory(bool sendViaWeb = false)
    {
        if (!GConfig.I.enableHistorySaving)
            return;

        if (valuedHistoriesDict == null || valuedHistoriesDict.Count == 0)
        {
            Debug.LogWarning("No history found. Skip History Saving.");
            return;
        }

        savedHistoryData.statisticsHistory = new StatisticHistoryPiece[valuedHistoriesDict.Count];

        int statisticIndex = 0;
        foreach(StatisticInstance instance in valuedHistoriesDict.Keys)
        {
            if (instance == null)
                continue;

            var statisticHistory = new StatisticHistoryPiece();
            statisticHistory.key = instance.GetKey();
            statisticHistory.values = valuedHistoriesDict.SafeGet(instance).ToArray();

            if (statisticHistory.key != null && statisticHistory.values != null)
                savedHistoryData.statisticsHistory[statisticIndex++] = statisticHistory;
        }

        savedHistoryData.eventsHistory = eventsHistory.ToArray();
        savedHistoryData.buildingsHistory = buildingsHistory.ToArray();
        savedHistoryData.meaningfulEventsHistory = meaningfulEventsHistory.ToArray();
        savedHistoryData.meaningfulChoicesHistory = meaningfulChoicesHistory.ToArray();

        string dir = $"{Application.persistentDataPath}/Logs/History/";

        // Both files share this base path, which carries the local time to the second; ".json" and
        // ".csv" are appended below.
        string path = $"{dir}history_{System.DateTime.Now:yyyy-MM-dd_HH-mm-ss}";

        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }

        // SAVE JSON

        StreamWriter writer = File.CreateText(path + ".json");
        writer.Write(JsonUtility.ToJson(savedHistoryData));
        writer.Close();

        // SAVE CSV

        string csvPath = path + ".csv";

        LiteCSV.CsvFileWriter csvWriter = new LiteCSV.CsvFileWriter(csvPath);

        List<string> row = new List<string>();

        // The row count comes from the first statistic's series, one CSV row per recorded step.
        // The +1 suits the 1-based loop below: 5 values give rowsEnd 6 and rows d = 1 to 5.
        int rowsEnd = savedHistoryData.statisticsHistory[0].values.Length;
        rowsEnd++;

        // Headers
        row.Clear();
        row.Add("Day");
        row.Add("Events");
        row.Add("BuiltBuildings");
        row.Add("MeaningfulChoices");
        row.Add("MeaningfulEvents");

        // Each statistic key becomes a column, in the same order used for the values in each row.
        foreach (StatisticHistoryPiece statisticHistory in savedHistoryData.statisticsHistory)
        {
            row.Add(statisticHistory.key);
        }

        csvWriter.WriteRow(row);

        // The Day column is the 1-based step number, not the game day. index maps it back to the
        // 0-based position in the arrays.
        for (int d=1; d<rowsEnd; d++)
        {
            int day = d;
            int index = d - 1;

            row.Clear();
            row.Add(day.ToString());

            // Read by index directly. This relies on StepHistory having added an events piece
            // alongside every value in the series counted by rowsEnd.
            row.Add(savedHistoryData.eventsHistory[index].str);
            // The other logs grow only when AddToHistory runs, so they can be shorter; missing
            // rows print "...".
            if (index < savedHistoryData.buildingsHistory.Length && savedHistoryData.buildingsHistory[index] != null)
                row.Add(savedHistoryData.buildingsHistory[index].str);
            else row.Add("...");

            if(index < savedHistoryData.meaningfulChoicesHistory.Length && savedHistoryData.meaningfulChoicesHistory[index] != null)
                row.Add(savedHistoryData.meaningfulChoicesHistory[index].str);
            else row.Add("...");

            if (index < savedHistoryData.meaningfulEventsHistory.Length && savedHistoryData.meaningfulEventsHistory[index] != null)
                row.Add(savedHistoryData.meaningfulEventsHistory[index].str);
            else row.Add("...");

            foreach (StatisticHistoryPiece statisticHistory in savedHistoryData.statisticsHistory)
            {
                // A shorter series only logs a warning, and that row then has fewer cells than the
                // header.
                if (statisticHistory.values.Length > index)
                    row.Add(statisticHistory.values[index].ToString("0.00"));
                else {
                    Debug.LogWarning($"Cannot get statistic {statisticHistory.key} value at index {index}");
                }
            }

            csvWriter.WriteRow(row);
        }

        csvWriter.Dispose();

        Debug.Log("Saved history to " + path);

        // Only the CSV is attached. The subject is built from the player details and the current
        // day, and the coroutine runs on this MonoBehaviour.
        if (sendViaWeb && SEND_HISTORY)
        {
            StartCoroutine(MonoSingleton<MailHelper>.I.SendMailCO(
                $"{Game.I.playerGameDetails.playerElderName} just lost the game at day {Game.CurrentDay}. ({Game.I.playerGameDetails.personaName})",
                true, 
                new string[] { csvPath })
            );
        }

        // The same object goes into the game save, where LoadHistory reads it back under the same
        // "history" key.
        Game.I.saveSystemGame.SetSerialized("history", savedHistoryData);
    }

    /// <summary>
    /// Replaces savedHistoryData, and with it StartHistoryDay, from the save, then rebuilds the
    /// dictionary from the stored keys. Keys the statistics handler does not know are logged and
    /// dropped. The four logs become new lists built from the saved arrays.
    /// </summary>
    public void LoadHistory()
    {
        if (!SAVE_HISTORY)
            return;

        savedHistoryData = Game.I.saveSystemGame.GetSerializedOrNew<SavedHistoryData>("history");

        valuedHistoriesDict.Clear();

        foreach (StatisticHistoryPiece statisticHistory in savedHistoryData.statisticsHistory)
        {
            if (!Game.I.statisticsHandler.HasStatisticInstanceByKey(statisticHistory.key))
            {
                Debug.LogError("Could not find instance with key " + statisticHistory.key);
                continue;
            }
            
            StatisticInstance statInstance = Game.I.statisticsHandler.GetStatisticInstanceByKey(statisticHistory.key);
            valuedHistoriesDict[statInstance] = new List<float>();
            valuedHistoriesDict[statInstance].AddRange(statisticHistory.values);
        }

        eventsHistory = savedHistoryData.eventsHistory.ToList();
        buildingsHistory = savedHistoryData.buildingsHistory.ToList();

        meaningfulEventsHistory = savedHistoryData.meaningfulEventsHistory.ToList();
        meaningfulChoicesHistory = savedHistoryData.meaningfulChoicesHistory.ToList();
    }
    #endregion

    #region Get
    /// <summary>
    /// Picks the statistic type and scope from the definition's kind. Buildings, resources and
    /// creatures use current counts, events use arrivals in Game scope, and scales use C_SCALE.
    /// N_TEST marks any other kind, which returns null.
    /// </summary>
    public List<float> GetStatisticHistory(GameElementDefinition def)
    {
        StatisticScope statScope = StatisticScope.Current;
        StatisticType statType = StatisticType.N_TEST;

        switch (def.DefType)
        {
            case GameDefinitionType.BuildingDefinition:
                statType = StatisticType.C_BUILDINGS_CURRENT;
                statScope = StatisticScope.Current;
                break;
            case GameDefinitionType.ResourceType:
                statType = StatisticType.C_RESOURCES_CURRENT;
                statScope = StatisticScope.Current;
                break;
            case GameDefinitionType.CreatureDefinition:
                statType = StatisticType.C_CREATURES_CURRENT;
                statScope = StatisticScope.Current;
                break;
            case GameDefinitionType.EventDefinition:
                statType = StatisticType.N_EVENTS_ARRIVED;
                statScope = StatisticScope.Game;
                break;
            case GameDefinitionType.ScaleDefinition:
                statType = StatisticType.C_SCALE;
                statScope = StatisticScope.Current;
                break;
        }

        if (statType == StatisticType.N_TEST)
            return null;

        return GetStatisticHistory(statScope, statType, def);
    }

    /// <summary>
    /// Returns the dictionary's own list, not a copy, so callers see later steps appended to it.
    /// With getTotal, the aggregate instance for the scope and type is used, and def only appears
    /// in the warning text.
    /// </summary>
    public List<float> GetStatisticHistory(StatisticScope statScope, StatisticType statType, GameElementDefinition def, bool getTotal=false)
    {
        StatisticInstance instance = null;

        if (getTotal)
        {
            instance = Game.I.statisticsHandler.GetTotalStatisticInstance(statScope, statType);
        }
        else
        {
            instance = Game.I.statisticsHandler.GetStatisticInstance(statScope, statType, def.UNIQUE_ENTITY_ID);
        }

        if (instance == null)
        {
            Debug.LogWarning($"Could not find statistic instance for {statType} and {def.name}");
            return null;
        }

        if (valuedHistoriesDict == null)
        {
            Debug.LogWarning("Histories dict not ready.");
            return null;
        }

        if (!valuedHistoriesDict.ContainsKey(instance))
        {
            Debug.LogWarning($"No history for {instance}");
            return null;
        }

        return valuedHistoriesDict[instance];
    }

    #endregion
}
