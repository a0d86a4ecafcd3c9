using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Cat;
using Cat.Collections;
using Cat.UI;
using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;
using Debug = Cat.Debug;

/// <summary>
/// Implements IClearable through Clear and ISaveable through SaveData; other code normally reaches
/// the instance through Instance.
/// </summary>
public class EventController : MonoBehaviour, IClearable, ISaveable
{
    #region SINGLETON

    /// <summary>
    /// Prefers the reference held by Game.I. Only when Game.I is null does it fall back to
    /// FindObjectOfType, which scans the loaded scene on every such access, so callers outside a
    /// running game should keep the result.
    /// </summary>
    public static EventController Instance
    {
        get
        {
            if (Game.I != null)
                return Game.I.eventController;
            return FindObjectOfType<EventController>();
        }
    }

    #endregion

    #region SAVING

    /// <summary>
    /// Exposes the saveData field, declared near the end of the class. It holds the past tags and
    /// the visible and hidden exclusive branch tag lists that ChooseNewEvents filters on.
    /// </summary>
    public ISaveData SaveData => saveData;

    #endregion

    #region INSPECTOR PARAMETERS

    /// <summary>
    /// When FasterEventsAfterFirstTime is on, AnimateArrivedEventUICO skips the arrival panel for
    /// any event already seen this game; when it is off, every arrival shows the panel.
    /// </summary>
    [Header("Config")]
    public bool FasterEventsAfterFirstTime;

    /// <summary>
    /// When useTestEvents is set, both loaders assign testEventsList itself to allEventDefinitions,
    /// so the classless-event removal in PostEventDefsLoad also edits this inspector list. Fixed
    /// event definitions are still loaded normally.
    /// </summary>
    [Header("Test")]
    public bool useTestEvents;
    /// <summary>
    /// Hand-picked definitions that replace the loaded regular set only while useTestEvents is
    /// true.
    /// </summary>
    public List<EventDefinition> testEventsList;
    /// <summary>
    /// Index into forcedDebugEvents. TestWhetherAnEventIsComingTonight queues the entry at this
    /// index one turn ahead and then advances the index; HasSomeForcedDebugEvents stays true while
    /// the index is below the array length.
    /// </summary>
    private int forcedDebugEventSequentialIndex = 0;
    /// <summary>
    /// Copied from TConfig.forcedDirectEvents in Initialise only when testing values are allowed;
    /// set to null after the first prepared event when forcedDebugEventsOnlyOnce holds.
    /// </summary>
    private EventDefinition[] forcedDebugEvents;
    /// <summary>
    /// Sequence read by NextDebugPrediction; each entry becomes a Risk prediction arriving in two
    /// turns.
    /// </summary>
    private EventDefinition[] forcedDebugPredictionEvents;
    /// <summary>
    /// Starts at 0 here, but Initialise sets it to -1 when testing values are allowed, so the first
    /// NextDebugPrediction call, which increments before reading, takes element 0.
    /// </summary>
    private int forcedDebugPredictionEventsSequentialIndex = 0;
    /// <summary>
    /// When this has an event class, StartGame runs TestForNewPredictions once before opening the
    /// log.
    /// </summary>
    private EventPrediction nextForcedDebugPrediction = null;
    /// <summary>
    /// Read from TConfig on each access; TestWhetherAnEventIsComingTonight uses it to discard the
    /// whole forced list after the first event it manages to prepare.
    /// </summary>
    private bool forcedDebugEventsOnlyOnce => TConfig.I.forcedEventOnlyOnce;
    /// <summary>
    /// useForcedEventNature makes ChooseRndPredictionEventNature return forcedEventNature before
    /// any other rule. useForcedEventLucky makes TestLuckySubstitution always succeed, so every
    /// chained choice first tries a Lucky event.
    /// </summary>
    public bool useForcedEventNature = false;
    public bool useForcedEventLucky = false;
    public EventNature forcedEventNature = EventNature.None;

    /// <summary>
    /// initialAlreadyActiveEvents start running when a new game begins, through LoadInitialEvents.
    /// Weather definitions get a fulfilled prediction; all others execute without animation.
    /// </summary>
    [Header("Initial Events")]
    public List<EventDefinition> initialAlreadyActiveEvents;
    /// <summary>
    /// Consumed in order by TestForNewPredictions through initialEventsSequenceIndex. An entry is
    /// queued on day TurnsBeforePredictionsStart + predictionTurnDelta and arrives after
    /// GConfig.PredictionTurns turns. While entries remain, no random predictions are rolled. The
    /// list is cleared unless GConfig.UseForcedEventSequence is on.
    /// </summary>
    public List<InitialPrediction> initialPredictionsSequence;
    /// <summary>
    /// Returns the first boss prediction not yet passed, in queue order. The queue keeps insertion
    /// order, so this need not be the boss that arrives soonest. Returns null when no such boss is
    /// queued.
    /// </summary>
    public EventPrediction NextBossPred
    {
        get
        {
            for (int i = 0; i < nextPredictionsList.Count; i++)
            {
                EventPrediction p = nextPredictionsList[i];
                if (p.Boss && !p.IsPassed()) return p;
            }
            return null;
        }
    }

    /// <summary>
    /// Lazy iterator over the queued, then the active, then the past predictions, leaving out past
    /// ones without an event class. It walks the live lists, so adding or removing predictions
    /// while enumerating it throws an InvalidOperationException.
    /// </summary>
    public IEnumerable<EventPrediction> AllPredictions
    {
        get
        {
            for (int i = 0; i < nextPredictionsList.Count; i++)
                yield return nextPredictionsList[i];
            for (int i = 0; i < activePredictionsList.Count; i++)
                yield return activePredictionsList[i];
            for (int i = 0; i < pastPredictionsList.Count; i++)
            {
                EventPrediction p = pastPredictionsList[i];
                if (p.eventClass != null)
                    yield return p;
            }
        }
    }

    /// <summary>
    /// One entry of initialPredictionsSequence: how many days after predictions start it is queued,
    /// and the prediction itself. The copy constructor builds a new EventPrediction from the other
    /// entry's prediction through EventPrediction's own copy constructor.
    /// </summary>
    [Serializable]
    public class InitialPrediction
    {
        public int predictionTurnDelta;
        public EventPrediction prediction;

        public InitialPrediction(InitialPrediction other)
        {
            predictionTurnDelta = other.predictionTurnDelta;
            prediction = new EventPrediction(other.prediction);
        }
    }

    /// <summary>
    /// Position in allEventDefinitions used when Config.TEST_ALL_EVENTS is set.
    /// ChooseNewEventsForPrediction returns the event at this index and moves it on by one per
    /// call, stepping through the set in list order.
    /// </summary>
    private int allEventsTestIndex = 0;

    /// <summary>
    /// Summary built by ComputeStatistics. The ratios use float division, so a zero count gives
    /// Infinity or NaN instead of throwing. For example, 30 distinct events out of 120 available
    /// gives totEventsFoundPercent 0.25.
    /// </summary>
    public class EventStatistics
    {
        public int totalAvailableEvents;
        public int totalDaysPassed;
        public int totalEventsAppeared;
        public int totalDistinctEventsAppeared;

        public float totEventsFoundPercent => totalDistinctEventsAppeared * 1f / totalAvailableEvents;
        public float numEventsPerDay => totalEventsAppeared * 1f / totalDaysPassed;
        public float newAgainstRepeatedEventsRatio => totalDistinctEventsAppeared * 1f / totalEventsAppeared;
    }
    
    /// <summary>
    /// TooCloseOmensDelta is the number of turns on either side of a candidate omen in which
    /// another ScaleFlow prediction, of any scale, stops that omen from being placed in
    /// GenerateDestinyVisions.
    /// </summary>
    [Header("Options")]
    public int TooCloseOmensDelta;

    /// <summary>
    /// luckyPseudoRandomizer is replaced in Initialise by one built from GConfig.EventGoodChance,
    /// so an inspector value lasts only until then; TestLuckySubstitution rolls it.
    /// </summary>
    [Header("References")]
    public PseudoRandomizer luckyPseudoRandomizer;

    /// <summary>
    /// Static, so one list is shared by every instance; LoadDataCO fills it and GetAllEventTraits
    /// returns it as is.
    /// </summary>
    private static List<EventTrait> allEventTraits;

    #endregion

    #region MEMBERS

    /// <summary>
    /// Regular event definitions for the active expansions. PostEventDefsLoad drops any without a
    /// class, and the candidate pools in ChooseNewEvents are drawn from this list.
    /// </summary>
    private List<EventDefinition> allEventDefinitions;
    /// <summary>
    /// Fixed definitions, searched after the regular ones by the lookups; PostEventDefsLoad gives
    /// them no additionalEventDefData entry.
    /// </summary>
    private List<EventDefinition> allFixedEventDefinitions;
    /// <summary>
    /// Filled by the first GetAllEventDefinitions_FixedToo(true) call that finds it empty, and
    /// returned as the same list after that.
    /// </summary>
    private List<EventDefinition> AllEventDefinitionsCache = new List<EventDefinition>();

    /// <summary>
    /// With USE_SHARED_LOADING on, the coroutine loader fills these with every expansion's
    /// definitions and then copies the ones whose MatchesExpansions holds into the two working
    /// lists.
    /// </summary>
    public List<EventDefinition> allEventDefinitions_AllExpansions = new List<EventDefinition>();
    public List<EventDefinition> allFixedEventDefinitions_AllExpansions = new List<EventDefinition>();

    /// <summary>
    /// Cleared at the start of every TestForNewPredictions call.
    /// </summary>
    public List<EventPrediction> PossibleNextPredictions = new List<EventPrediction>();

    /// <summary>
    /// The order matters: ChooseRndPredictionEventNature pairs index 0 with
    /// EventNatureWeight_Weather and index 1 with EventNatureWeight_Risk.
    /// </summary>
    private static readonly EventNature[] allRandomizableNatures = new EventNature[] {EventNature.Weather, EventNature.Risk};

    /// <summary>
    /// Events that ended with a positive weight in the latest ChooseNewEvents call. CanChooseNext
    /// clears it and checks membership; PrintStatus rebuilds it from statusDict.
    /// </summary>
    public List<EventDefinition> lastPapableEvents = new List<EventDefinition>();
    /// <summary>
    /// Reason text per candidate event, extended as each filter rejects or weighs it. It is written
    /// only when DConfig.eventVerboseChoiceStatus is on and is cleared at the start of each
    /// ChooseNewEvents call.
    /// </summary>
    public Dictionary<EventDefinition, string> statusDict = new Dictionary<EventDefinition, string>();
    /// <summary>
    /// While true, ChooseNewEvents treats every choice as fate-chained, so its tag-based next-chain
    /// candidate path is not taken, and ChooseNextEvent asks for Fated nature instead of Next.
    /// </summary>
    public bool ALWAYS_FATED_ONLY = true;
    
    /// <summary>
    /// Set by ForceAsNextPrediction. The next TestForNewPredictions call that gets past the debug
    /// check queues it and then clears it.
    /// </summary>
    private EventPrediction forcedNextPrediction;
    /// <summary>
    /// Returned by the next ChooseNewEvents call that reaches the forced check, then cleared, so it
    /// applies to exactly one choice whatever class or nature was asked for.
    /// </summary>
    private EventDefinition forcedNextEvent = null;
    /// <summary>
    /// Shared placeholder returned when no event can be chosen. PrepareStubEvent rewrites its first
    /// class, its nature and its first scale condition in place, so every stub handed out is this
    /// one object carrying the settings of the latest failure.
    /// </summary>
    public EventDefinition stubEvent;
    /// <summary>
    /// Random source given to Initialise; it is passed to the class chooser and used for uniform
    /// random picks in ChooseNewEvents.
    /// </summary>
    private CRandom cRandom;
    /// <summary>
    /// Looked up on the same GameObject in Initialise, which also initialises it; Clear, the
    /// apocalypse coroutines and NextStrengthMod read it directly.
    /// </summary>
    public ApocalypseController apocalypseController;
    private ScalesHandler scalesHandler;

    /// <summary>
    /// Created in Initialise and given the gameplay classes by CreateEventClassesDictionary; it
    /// decides whether a random or circumstantial prediction is due and which class it belongs to.
    /// </summary>
    [HideInInspector] public EventClassChooser eventClassChooser;
    /// <summary>
    /// Events rejected only because their threat range lies below the current strength, or because
    /// they cannot chain at low depth. It is refilled during each ChooseNewEvents call and used
    /// when nothing else is valid.
    /// </summary>
    private List<EventDefinition> fallbackEvents = new List<EventDefinition>();
    /// <summary>
    /// Static list of every loaded class, filled by LoadDataCO. gameplayClassesList keeps only the
    /// classes that are neither fixed nor informational, and allEventClassesDict maps every class
    /// by name.
    /// </summary>
    private static List<EventClass> eventClassesList;
    private List<EventClass> gameplayClassesList;
    private Dictionary<string, EventClass> allEventClassesDict;
    
    private RandomPool<EventNature> naturesRandomPool;

    /// <summary>
    /// Fixed class references: SerenityClass is the demo boss class, and HeatClass and ColdClass
    /// replace any temperature class according to the season on the day concerned.
    /// </summary>
    public EventClass SerenityClass;
    public EventClass HeatClass;
    public EventClass ColdClass;
    
    /// <summary>
    /// UI references handed over by Initialise.
    /// </summary>
    private ArrivedEventUI arrivedEventGUI;
    private UIPredictionsList predictionsListGUI;
    public TriggeredInstructionMessage prophecyVisionInstruction;
    
    /// <summary>
    /// Index of the next initialPredictionsSequence entry to queue; Clear and NewGameReinit reset
    /// it to 0.
    /// </summary>
    public int initialEventsSequenceIndex;
    public int nMissedEventPredictions;
    /// <summary>
    /// Every EventLogic currently running. StartEventLogicCO, LoadActiveEventFromData and the
    /// forced weather and season helpers add to it; StopEventLogicCO and the clear methods remove
    /// from it. ChooseNewEvents uses it through IsInActiveEvents to leave running events out.
    /// </summary>
    private List<EventLogic> currentActiveEventLogics;
    
    // The saved events
    public List<EventPrediction> nextPredictionsList;
    /// <summary>
    /// Predictions whose event has arrived and whose logic still runs; StopEventLogicCO moves them
    /// to pastPredictionsList and clears their active flag.
    /// </summary>
    public List<EventPrediction> activePredictionsList;
    public List<EventPrediction> pastPredictionsList;
    /// <summary>
    /// Every event that arrived this game, in arrival order and with repeats; used for statistics
    /// and for the appeared-events text.
    /// </summary>
    public List<EventDefinition> pastEventsList;
    /// <summary>
    /// Events prepared in the latest TestWhetherAnEventIsComingTonight call; cleared at its start
    /// whenever any prediction exists.
    /// </summary>
    public List<EventDefinition> todayEvents = new List<EventDefinition>();
    /// <summary>
    /// The last logic started through StartExecutionEventCO; StopLastEventAppearanceAnimationCO
    /// ends its appearance animation.
    /// </summary>
    public EventLogic latestArrivedEventLogic;
    /// <summary>
    /// Slots for the single running minor, weather and season logic. StartExecutionEventCO stops
    /// the previous weather or season before filling its slot, and StopEventLogicCO empties a slot
    /// and removes its UI entry when that logic stops.
    /// </summary>
    public EventLogic currentMinorEventLogic;
    public EventLogic currentWeatherEventLogic;
    public EventLogic currentSeasonEventLogic;
    /// <summary>
    /// Every prediction that triggered in the latest arrival check; incomingPrediction keeps only
    /// the last of them.
    /// </summary>
    public List<EventPrediction> incomingPredictions = new List<EventPrediction>();
    /// <summary>
    /// After an arrival check that dequeues a prediction, holds just that prediction.
    /// </summary>
    public List<EventPrediction> justPassedPredictions = new List<EventPrediction>();
    // Some memory-holding dictionaries/lists
    public Dictionary<int, bool> blockedEventTraits;
    /// <summary>
    /// Memory flags reset by Clear: whether any event has arrived, and whether a vision has been
    /// shown.
    /// </summary>
    public bool _anEventHasBeenSeen;
    public bool _theOracleHasAppeared;
    /// <summary>
    /// Keyed by scale ID and filled with false for each gameplay scale by Clear. An arriving event
    /// marks the scales of its scale conditions, but only keys that already exist.
    /// </summary>
    public Dictionary<int, bool> _anEventTriggeredByScaleHasBeenSeen;
    /// <summary>
    /// Keyed by the ID of every loaded class; StartExecutionEventCO marks each class of an executed
    /// event.
    /// </summary>
    public Dictionary<int, bool> _eventOfClassWitnessed;
    /// <summary>
    /// Distinct EventSeverity values, stored as ints, of the events that have executed.
    /// </summary>
    public List<int> _eventOfSeverityWitnessed;
    // Temp vars
    public Dictionary<int, EventDefinition.SaveData> additionalEventDefData;
    /// <summary>
    /// Set once per ChooseNewEvents call by RollThreatDelta, or to 0 when ignoreDelta, and read by
    /// ComputeScaleThreat for every candidate; ComputeScaleThreat may itself reset it to 0 for the
    /// rest of that call.
    /// </summary>
    public int latestRolledThreatDelta = 0;
    public int incomingPredictionSeqIndex = 0;
    /// <summary>
    /// Logic prepared by the latest arrival check, waiting for StartEventExecutionCO;
    /// StartExecutionEventCO clears it once the logic has started.
    /// </summary>
    [NonSerialized] public EventLogic incomingEventLogic;
    /// <summary>
    /// Last prediction that triggered in the arrival check. It is set before the choice because
    /// ChooseNewEvents reads it for strength, minor eligibility and scale weights, and writes the
    /// arrival danger and strength back into it.
    /// </summary>
    [NonSerialized] public EventPrediction incomingPrediction;
    /// <summary>
    /// Prediction dequeued at the latest arrival. StartExecutionEventCO assigns the running logic
    /// to it, and the arrival UI, ForceEventFulfilling and ReplaceCurrentEventWith use it.
    /// </summary>
    [NonSerialized] public EventPrediction justPassedPrediction;
    /// <summary>
    /// Set when an arrival is prepared; apart from that, only Clear and ReplaceCurrentEventWith
    /// change it.
    /// </summary>
    private EventDefinition todayEvent;
    /// <summary>
    /// True only from an arrival check that prepared an event until the next CheckForNewEvents,
    /// which resets it first.
    /// </summary>
    private bool _hasPreparedEvent = false;
    /// <summary>
    /// Notes from the execution checks in StartEventLogicCO, one line per problem event.
    /// </summary>
    public string executionIssues;
    /// <summary>
    /// Writer and text buffers for the optional event log; EndLogging writes the buffers out in one
    /// go.
    /// </summary>
    private StreamWriter file;
    private string file_string_total = "";
    private string file_string_daily_events = "";
    
    #endregion

    #region EVENTS

    /// <summary>
    /// Raised with each arriving event after any fallback replacement, before the logic is assigned
    /// to its prediction.
    /// </summary>
    public Action<EventDefinition> onEventIncoming;

    #endregion

    #region HANDLERS


    /// <summary>
    /// Written by GenerateSeasonVisions when it reaches the APOCALYPSE period and appended to
    /// forcedDays by GenerateDestinyVisions, so the season pass has to run first; otherwise the
    /// field keeps its earlier value.
    /// </summary>
    private int tmp_apocBossEventDay = 0;

    #endregion

    #region AUB

    /// <summary>
    /// The prediction picked in the last StartSteeringCO: by the player when the augur choice is
    /// on, otherwise at random.
    /// </summary>
    public EventPrediction visionChosenPrediction = null;

    /// <summary>
    /// Number of positively weighted events counted by the last PrintStatus.
    /// </summary>
    public int nPapableEvents;

    /// <summary>
    /// TEST_WEATHERS lets weather events pass the weather-cooldown filter in ChooseNewEvents.
    /// </summary>
    public static bool TEST_WEATHERS = false;
    public static bool TEST_IGNORE_SEASONS = false;

    /// <summary>
    /// Reset from GConfig.DefaultEventFilters by Clear; each ignore flag switches off one filter in
    /// ChooseNewEvents or CheckScaleConditionsWeight.
    /// </summary>
    public EventChoiceFilters EventChoiceFilters;

    #endregion
    
    /// <summary>
    /// SAVE_EVENTS_LOG turns on the text log opened by StartLogging and written by EndLogging;
    /// USE_SHARED_LOADING picks the all-expansions path in the coroutine loader; LOG_START_VISIONS
    /// prints each step of the start-of-game vision generation.
    /// </summary>
    private static bool SAVE_EVENTS_LOG = false;
    public static bool ALLOW_MULTIPLE_EVENTS_PER_TURN = false;
    public static bool USE_SHARED_LOADING = true;
    private static bool LOG_START_VISIONS = false;

    /// <summary>
    /// Switches for GenerateDestinyVisions. SEPARATE_OMENS places omens in the gaps between forced
    /// days rather than on them; ADD_RISK_AFTER_OMENS adds a Risk 5 to 10 days after each omen;
    /// INFRA_EVENTS_AT_HIGHER_TURNS and MULTIPLE_EVENTS_AT_HIGHER_TURNS add extra forced days later
    /// in the game; START_GAME_SPEEDUP pins the first regular vision to day 25 and puts the
    /// bootstrap one day earlier.
    /// </summary>
    public static bool SEPARATE_OMENS = true;
    public static bool ADD_RISK_AFTER_OMENS = true;
    /// <summary>
    /// FIZZLE_AT_ZERO_THREAT gives the stub event to a Risk whose scale value and strength mod are
    /// both zero, and makes such risks fail the scale check. SCALES_SLEEP_ON_UNPREVENTABLE makes
    /// IsPredArrivingSoon count only preventable predictions when asked to check preventability.
    /// </summary>
    private static bool FIZZLE_AT_ZERO_THREAT = false;
    public static bool SCALES_SLEEP_ON_UNPREVENTABLE = true;
    public static bool OMENS_CAN_CHAIN = false;
    public static bool INFRA_EVENTS_AT_HIGHER_TURNS = false;
    public static bool MULTIPLE_EVENTS_AT_HIGHER_TURNS = true;
    public static bool START_GAME_SPEEDUP = true;
    
    /// <summary>
    /// Inspector strength, used only by ForcedDanger. The private forcedStrength below is separate:
    /// it is set inside ChooseNewEvents, and while positive it replaces the computed strength in
    /// CheckScaleConditionsWeight.
    /// </summary>
    [Range(0, 7)]
    public int ForcedStrength = 1;
    private int forcedStrength = 0;
    
    #region Parameterizing

    /// <summary>
    /// Text logs of every choice and its status, filled when verbose choice status is on, emptied
    /// at each new game and written out by SaveEventStatusToFile.
    /// </summary>
    [NonSerialized]
    public string CompleteChoiceStatus = "";
    [NonSerialized]
    public string CompleteChoices = "";

    #endregion

    #region Test

    public bool IsChoosing { get; set; }

    #endregion

    /// <summary>
    /// Resolved from the arrival GUI on first use by AnimateArrivedEventUICO and kept from then on.
    /// </summary>
    private Ref<UIArrivedEventDetails> _arrivedEventDetails;

    /// <summary>
    /// Every LogTestingError message, one per line, collected for the whole session.
    /// </summary>
    public string testingString;

    #region PRESENTATION

    /// <summary>
    /// Event choice test fields; UseForcedThreatAndDanger lets minor candidates pass whether or not
    /// their scale balance is enabled.
    /// </summary>
    [Header("Event Choice Test")]
    public bool UseForcedClass;
    public EventClass ForcedClass;
    public bool UseForcedNature;
    public EventNature ForcedNature;
    public PredictionType ForcedPredictionType;
    public int ForcedStrengthMod;
    public EventDefinition ForcedPreviousEvent;
    public bool UseForcedThreatAndDanger;
    public static bool DEBUG_STRENGTH = true;

    #endregion

    /// <summary>
    /// True as soon as any running logic reports continuous execution events.
    /// </summary>
    public bool HasContinuousExecutionEvents()
    {
        for (int i = 0; i < currentActiveEventLogics.Count; i++)
            if (currentActiveEventLogics[i].HasContinuousExecutionEvents()) return true;
        return false;
    }

    public bool HasActiveEvents()
    {
        return currentActiveEventLogics.Count > 0;
    }

    public List<EventLogic> GetCurrentActiveEventLogics()
    {
        return currentActiveEventLogics;
    }

    /// <summary>
    /// Returns the live queue, not a copy; a caller that adds or removes entries changes the queue
    /// itself.
    /// </summary>
    public List<EventPrediction> GetAllPredictionsInQueue()
    {
        return nextPredictionsList;
    }

    public List<EventClass> GetAllEventClasses()
    {
        return eventClassesList;
    }

    public EventClass GetClassByName(string name)
    {
        return allEventClassesDict.SafeGet(name);
    }

    /// <summary>
    /// Linear search over all classes; returns null when no class has that ID.
    /// </summary>
    public EventClass GetClassByID(int id)
    {
        return GetAllEventClasses().FirstOrDefault(x => x.ID == id);
    }

    /// <summary>
    /// Looks in the regular definitions first and only then in the fixed ones, so a regular event
    /// wins when both lists hold the same ID; returns null when neither does.
    /// </summary>
    public EventDefinition GetEventByID(int ID)
    {
        EventDefinition ev = null;
        foreach (EventDefinition e in allEventDefinitions)
        {
            if (e.ID == ID)
            {
                ev = e;
                break;
            }
        }

        if (ev != null)
        {
            return ev;
        }
        
        ev = null;
        foreach (EventDefinition e in allFixedEventDefinitions)
        {
            if (e.ID == ID)
            {
                ev = e;
                break;
            }
        }

        return ev;
    }

    /// <summary>
    /// Same search order as GetEventByID, matching on name; unlike FindEventByName it returns null
    /// without asserting.
    /// </summary>
    public EventDefinition GetEventByName(string name)
    {
        EventDefinition ev = null;
        foreach (EventDefinition e in allEventDefinitions)
        {
            if (e.name == name)
            {
                ev = e;
                break;
            }
        }

        if (ev != null)
        {
            return ev;
        }
        
        ev = null;
        foreach (EventDefinition e in allFixedEventDefinitions)
        {
            if (e.name == name)
            {
                ev = e;
                break;
            }
        }

        return ev;
    }

    /// <summary>
    /// With noAlloc, every call returns the same cached list, filled from the regular and fixed
    /// lists the first time it is found empty, and callers must not change it. Without noAlloc, a
    /// new list is built on each call. Null sublists are skipped in both cases.
    /// </summary>
    public List<EventDefinition> GetAllEventDefinitions_FixedToo(bool noAlloc)
    {
        if (noAlloc)
        {
            if (AllEventDefinitionsCache.IsEmpty())
            {
                List<EventDefinition> allEvs = GetAllEventDefinitions();
                if (allEvs != null) AllEventDefinitionsCache.AddRange(allEvs);
                List<EventDefinition> allFixedEvs = GetAllFixedEventDefinitions();
                if (allFixedEvs != null) AllEventDefinitionsCache.AddRange(allFixedEvs);
            }

            return AllEventDefinitionsCache;
        }

        List<EventDefinition> ret = new List<EventDefinition>();
        List<EventDefinition> allEvents = GetAllEventDefinitions();
        if (allEvents != null)
            ret.AddRange(allEvents);
        List<EventDefinition> fixedEvents = GetAllFixedEventDefinitions();
        if (fixedEvents != null)
            ret.AddRange(fixedEvents);
        return ret;
    }

    public List<EventDefinition> GetAllEventDefinitions()
    {
        return allEventDefinitions;
    }

    public List<EventDefinition> GetAllFixedEventDefinitions()
    {
        return allFixedEventDefinitions;
    }

    public EventDefinition GetTodayEvent()
    {
        return todayEvent;
    }

    /// <summary>
    /// True for the ElderID.Santa elder. Otherwise true when the tutorial allows events, the
    /// apocalypse cutscene has been seen, balances are forced visible, or the current day has
    /// reached the vision start day.
    /// </summary>
    public bool CanSeeProphecy
    {
        get
        {
            if (Game.ElderH.IsCurrent(ElderID.Santa))
                return true;

            return Game.I.tutorialController.TutorialCanSeeEvents ||
            Game.I.GameCutscenesHandler.SawApocalypseCutscene ||
            TConfig.I.ForceShowBalances ||
            PredictionsAreEnabled();
        }
    }

    /// <summary>
    /// Skips events outside the active expansions, then marks the save data chain-unlocked and hot.
    /// Needs an additionalEventDefData entry for the ID; a missing entry is logged and nothing
    /// changes.
    /// </summary>
    public void SetRelativeChainUnlocked(EventDefinition e)
    {
        if (e.MatchesExpansions == false) return;
        
        DLog("Event " + e.name + " set Relative-Chain-Unlocked & HOT");
        if (additionalEventDefData.TryGetValue(e.ID, out EventDefinition.SaveData sd))
        {
            sd.SetRelativeChainUnlocked();
            sd.SetHot();
        }
        else
        {
            Debug.LogError("Could not find additional event save data for " + e.name);
        }
    }

    /// <summary>
    /// Same lookup as SetRelativeChainUnlocked but without the expansion check; PostEventDefsLoad
    /// calls it for every event flagged StartRelativeChainLocked when the definitions are reloaded.
    /// </summary>
    public void SetRelativeChainLocked(EventDefinition e)
    {
        if (additionalEventDefData.TryGetValue(e.ID, out EventDefinition.SaveData sd))
        {
            sd.SetRelativeChainLocked();
        }
        else
        {
            Debug.LogError("Could not find additional event save data for " + e.name);
        }
    }

    /// <summary>
    /// Coroutine loader that shows loading messages when a GameLoader exists. It creates the
    /// working lists when they are null. With USE_SHARED_LOADING it loads every expansion into the
    /// _AllExpansions lists and adds the matching definitions to the existing working lists.
    /// PostEventDefsLoad runs last.
    /// </summary>
    public IEnumerator LoadAvailableEventDefinitionsCO(bool initialisation = false)
    {
        Ref<GameLoader> gameLoader = GameLoader.I;
        if (gameLoader.isSet) gameLoader.r.SetLoadingMessage(LocalizationEngine.GetText("loading_events"));
        // Get the events
        if (useTestEvents)
        {
            allEventDefinitions = testEventsList;
        }
        else
        {
            if (allEventDefinitions == null)
                allEventDefinitions = new List<EventDefinition>();
            if (!USE_SHARED_LOADING)
                yield return DataLoader.LoadAllEventDefinitionsCO(allEventDefinitions, false, false);
            else
            {
                yield return DataLoader.LoadAllEventDefinitionsCO(allEventDefinitions_AllExpansions, true, false);
                for (int i = 0; i < allEventDefinitions_AllExpansions.Count; i++)
                {
                    EventDefinition e = allEventDefinitions_AllExpansions[i];
                    if (e.MatchesExpansions)
                        allEventDefinitions.Add(e);
                }
            }
        }      
        
        if (gameLoader.isSet) gameLoader.r.SetLoadingMessage(LocalizationEngine.GetText("loading_more_evil_events"));
        
        if (allFixedEventDefinitions == null)
            allFixedEventDefinitions = new List<EventDefinition>();
        if (!USE_SHARED_LOADING)
            yield return DataLoader.LoadAllFixedEventDefinitionsCO(allFixedEventDefinitions, false, false);
        else
        {
            yield return DataLoader.LoadAllFixedEventDefinitionsCO(allFixedEventDefinitions_AllExpansions, true, false);
            for (int i = 0; i < allFixedEventDefinitions_AllExpansions.Count; i++)
            {
                EventDefinition e = allFixedEventDefinitions_AllExpansions[i];
                if (e.MatchesExpansions)
                    allFixedEventDefinitions.Add(e);
            }
        }

        PostEventDefsLoad(initialisation);
    }

    /// <summary>
    /// Synchronous loader; unlike the coroutine, it replaces both lists with the loader's fresh
    /// results. NewGameReinit calls it without initialisation, which relocks
    /// StartRelativeChainLocked events in the existing additionalEventDefData.
    /// </summary>
    public void LoadAvailableEventDefinitions(bool initialisation = false)
    {
        // Get the events
        if (useTestEvents)
        {
            allEventDefinitions = testEventsList;
        }
        else
        {
            allEventDefinitions = DataLoader.LoadAllEventDefinitions(false, false);
        }

        allFixedEventDefinitions = DataLoader.LoadAllFixedEventDefinitions(false);

        PostEventDefsLoad(initialisation);
    }

    /// <summary>
    /// Drops classless definitions after logging each one. A reload (initialisation false) relocks
    /// every StartRelativeChainLocked event, so additionalEventDefData must already exist. The
    /// first load (initialisation true) instead creates that dictionary, with a fresh SaveData per
    /// regular event keyed by ID.
    /// </summary>
    private void PostEventDefsLoad(bool initialisation)
    {
        for (int i = 0; i < allEventDefinitions.Count; i++)
        {
            EventDefinition ev = allEventDefinitions[i];
            if(ev.classes.Count == 0) 
                Debug.LogError("NO CLASS FOR EVENT " + ev.name);   
        }
        allEventDefinitions.RemoveAll(x => x.classes.Count == 0);

        if (initialisation == false)
        {
            for (int i = 0; i < allEventDefinitions.Count; i++)
            {
                EventDefinition ev = allEventDefinitions[i];
                if (ev.StartRelativeChainLocked)
                    SetRelativeChainLocked(ev);
            }
        }

        if (initialisation)
        {
            additionalEventDefData = new Dictionary<int, EventDefinition.SaveData>();
            for (int i = 0; i < allEventDefinitions.Count; i++)
            {
                EventDefinition ev = allEventDefinitions[i];
                additionalEventDefData[ev.ID] = new EventDefinition.SaveData();
            }
        }
    }

    public List<EventTrait> GetAllEventTraits()
    {
        return allEventTraits;
    }

    /// <summary>
    /// Static coroutine that loads every trait and class into the static lists. It must finish
    /// before Initialise, whose CreateEventClassesDictionary iterates eventClassesList.
    /// </summary>
    public static IEnumerator LoadDataCO()
    {
        Pointer<List<EventTrait>> ptrET = new Pointer<List<EventTrait>>();
        yield return DataLoader.LoadAllEventTraitCO(ptrET, false, false);
        allEventTraits = ptrET.reference;

        Pointer<List<EventClass>> ptrEc = new Pointer<List<EventClass>>();
        yield return DataLoader.LoadAllEventClassesCO(ptrEc, false, false);
        eventClassesList = ptrEc.reference;
    }

    /// <summary>
    /// Wires the collaborators and creates the runtime lists. The class chooser is created before
    /// CreateEventClassesDictionary because that method hands it the gameplay classes. Definitions
    /// are loaded here synchronously unless Game.LOAD_ASYNCH_AWAKE is set; then
    /// LoadAvailableEventDefinitionsCO has to run with initialisation true, since only that path
    /// creates additionalEventDefData.
    /// </summary>
    public void Initialise(CRandom _cRandom, ScalesHandler _scalesHandler, ArrivedEventUI _eventGui, UIPredictionsList predictionsListGui, bool testing = false)
    {
        cRandom = _cRandom;
        arrivedEventGUI = _eventGui;
        predictionsListGUI = predictionsListGui;
        scalesHandler = _scalesHandler;
        luckyPseudoRandomizer = new PseudoRandomizer(GConfig.I.EventGoodChance);

        // Copies the forced test events from TConfig; the prediction index starts at -1 because
        // NextDebugPrediction increments it before reading.
        if (TConfig.I.allowTestingValues)
        {
            forcedDebugEventSequentialIndex = 0;
            forcedDebugEvents = TConfig.I.forcedDirectEvents;
            forcedDebugPredictionEvents = TConfig.I.forcedPredictionEvents;
            forcedDebugPredictionEventsSequentialIndex = -1;
        }

        currentActiveEventLogics = new List<EventLogic>();
        nextPredictionsList = new List<EventPrediction>();
        activePredictionsList = new List<EventPrediction>();
        pastPredictionsList = new List<EventPrediction>();
        pastEventsList = new List<EventDefinition>();

        eventClassChooser = new EventClassChooser(cRandom);

        CreateEventClassesDictionary();

        if (Game.LOAD_ASYNCH_AWAKE == false)
        {
            LoadAvailableEventDefinitions(true);
        }

        blockedEventTraits = new Dictionary<int, bool>();

        apocalypseController = gameObject.GetComponent<ApocalypseController>();
        if (apocalypseController)
        {
            apocalypseController.Initialise();
        }
        
        // From here on, StartNewDay runs on every onStartNewDay of the game.
        if (Game.I)
            Game.I.onStartNewDay += StartNewDay;
    }

    // FORCED EVENTS
    private EventPrediction NextDebugPrediction()
    {
        // Returns the next forced test prediction, or null once the list is used up or absent. The
        // bound Length - 1 is checked before incrementing, so with three entries the calls return
        // elements 0, 1 and 2, then null.
        EventPrediction pred = null;
        if (forcedDebugPredictionEvents != null && forcedDebugPredictionEventsSequentialIndex < forcedDebugPredictionEvents.Length - 1)
        {
            forcedDebugPredictionEventsSequentialIndex++;
            pred = new EventPrediction(2, forcedDebugPredictionEvents[forcedDebugPredictionEventsSequentialIndex], PredictionType.Risk);
            Debug.Log("Next forced prediction: " + pred.GetAvailableName());
        }
        return pred;
    }

    // TESTS
    void TestChances()
    {
        // Diagnostic run over days 1, 21, 41 and so on, up to the pre-apocalypse target. For each
        // day it sets Game.CurrentDay, asks the class chooser and ChooseNewEvents for an event,
        // and logs classes, natures, class chances and scale targets. It changes the global
        // current day and the same choice state (hotness, counters) a real choice would.
        int NTurns = GConfig.I.TargetEndGameDays_BeforeApocalypse;
        int delta = 20;

        string chancesReport = "Event Chances:\n";
        string simulationReport = "Simulation Result:\n";

        int nLuckys = 0;
        for (int d = 1; d < NTurns; d += delta)
        {
            Game.CurrentDay = d;
            bool hasPrediction;
            EventClass chosenClass;
            bool forcedPred;
            eventClassChooser.ChoosePredictionEventClass(out hasPrediction, out chosenClass, out forcedPred);

            EventNature nature = ChooseRndPredictionEventNature(chosenClass);
            EventDefinition ev = ChooseNewEvents(chosenClass, nature, false, false, false, null, true)[0];

            simulationReport += string.Format("{0}: incoming? {1} Class {2} Nature {3}\n", d, hasPrediction, chosenClass, ev.Nature);
            if (ev.Nature == EventNature.Lucky)
                nLuckys++;

            // Report chances
            float goodChance = GConfig.I.EventGoodChance;
            string scalesString = "\n Scale chances ---> ";
            foreach (var eventClass in eventClassesList)
            {
                scalesString += string.Format("{0}: {1}  ", eventClass.name, (int) (PConfig.I.GetEventClassChance(eventClass) * 100));
            }

            scalesString += "\n Scale targets ---> ";
            foreach (var scaleDef in scalesHandler.GameplayScales)
            {
                scalesString += scaleDef.name + ": " + scalesHandler.GetScaleTargetValue(scaleDef).ToString("F1") + "  ";
            }

            scalesString += "\n Event chosen: " + ev.name;

            chancesReport += string.Format("{0}: Good {1}{2}\n", d, goodChance, scalesString);
        }

        Debug.Log(chancesReport);
        Debug.Log(simulationReport);
    }

    /// <summary>
    /// Indexes every class by name and keeps the non-fixed, non-informational ones as gameplay
    /// classes for the chooser and for vision generation; a later class with the same name replaces
    /// an earlier one in the dictionary.
    /// </summary>
    void CreateEventClassesDictionary()
    {
        allEventClassesDict = new Dictionary<string, EventClass>();
        List<EventClass> gameEventClasses = new List<EventClass>();
        for (int i = 0; i < eventClassesList.Count; i++)
        {
            EventClass ec = eventClassesList[i];
            allEventClassesDict[ec.name] = ec;
            if (ec.isFixed == false && ec.isInformational == false)
                gameEventClasses.Add(ec);
        }

        eventClassChooser.SetEventClassesList(gameEventClasses);
        gameplayClassesList = gameEventClasses;
    }

    /// <summary>
    /// Resets all per-game state, only when events are enabled. ClearAllEvents empties the
    /// prediction lists and starts destroying child logics. The memory dictionaries are rebuilt
    /// with false for every gameplay scale and every class, and additionalEventDefData is rebuilt
    /// for the regular definitions, so hotness, locks and arrival flags start over. Needs
    /// Initialise and an initial definitions load to have run.
    /// </summary>
    public void Clear()
    {
        if (!GConfig.I.EnabledEvents) return;
        
        ClearAllEvents();

        initialEventsSequenceIndex = 0;
        nMissedEventPredictions = 0;

        IsChoosing = false;
            
        currentActiveEventLogics.Clear();
        nextPredictionsList.Clear();
        pastEventsList.Clear();
        exclusiveTagsList.Clear();
        saveData.hiddenExclTagsList.Clear();

        justPassedPrediction = null;
        latestArrivedEventLogic = null;
        currentWeatherEventLogic = null;
        currentSeasonEventLogic = null;

        blockedEventTraits.Clear();
        eventClassChooser.ResetState();

        EventChoiceFilters = GConfig.I.DefaultEventFilters;
        
        // Reset memories
        _anEventHasBeenSeen = false;
        _theOracleHasAppeared = false;
        List<ScaleDefinition> scalesDefsList = scalesHandler.GameplayScales;
        _anEventTriggeredByScaleHasBeenSeen = new Dictionary<int, bool>();
        for (int i = 0; i < scalesDefsList.Count; i++)
        {
            ScaleDefinition scaleDef = scalesDefsList[i];
            _anEventTriggeredByScaleHasBeenSeen[scaleDef.ID] = false;
        }

        _eventOfClassWitnessed = new Dictionary<int, bool>();
        for (int i = 0; i < eventClassesList.Count; i++)
        {
            EventClass eClass = eventClassesList[i];
            _eventOfClassWitnessed[eClass.ID] = false;
        }
        
        _eventOfSeverityWitnessed = new List<int>();
        
        // Reset the additional event definition data
        additionalEventDefData.Clear();
        // Fresh save data for each regular event; a fixed event gets its entry only when it is
        // executed.
        for (int i = 0; i < allEventDefinitions.Count; i++)
        {
            EventDefinition ev = allEventDefinitions[i];
            additionalEventDefData[ev.ID] = new EventDefinition.SaveData();
        }

        todayEvent = null;
        _hasPreparedEvent = false;
        incomingEventLogic = null;
        
        apocalypseController.Clear();
    }
    
    /// <summary>
    /// Only when events are enabled: reloads the definitions without initialisation, resets the
    /// initial sequence index, and clears the initial predictions when the forced sequence is off.
    /// </summary>
    public void NewGameReinit()
    {
        if (!GConfig.I.EnabledEvents) return;
        
        // Reset the event definitions (avoiding to do that every time we do a clear game)
        LoadAvailableEventDefinitions();

        initialEventsSequenceIndex = 0;
        if (!GConfig.I.UseForcedEventSequence)
        {
            initialPredictionsSequence.Clear();
        }
    }

    /// <summary>
    /// Season visions come first, when enabled, because they set tmp_apocBossEventDay and take days
    /// that the destiny pass then avoids.
    /// </summary>
    private void GenerateInitialVisions()
    {
        if (GConfig.I.SeasonsPredictedFromTheStart)
        {
            GenerateSeasonVisions();
        }

        GenerateDestinyVisions();
    }

    /// <summary>
    /// Walks the season periods from day -FirstSeasonDayOffset, adding each enabled non-apocalypse
    /// period's ActualTurns, and queues a Season prediction for each period start still ahead.
    /// Example with offset 10 and StartDay 0: the first period starts at day -10 (-11 turns, not
    /// queued); if it lasts 30 turns, the next starts at day 20 and is queued 19 turns ahead.
    /// </summary>
    void GenerateSeasonVisions()
    {
        int forecastedDay = -GConfig.I.FirstSeasonDayOffset;
        for (int i = 0; i < MonoSingleton<YearController>.I.SeasonSequence.Periods.Length; i++)
        {
            var sp = MonoSingleton<YearController>.I.SeasonSequence.Periods[i];
            if (sp.Disabled)
            {
                continue;
            }

            // The class comes from the previous period's IsHot (index i - 1, clamped to 0), not
            // from the period that is starting.
            EventClass sClass = MonoSingleton<YearController>.I.SeasonSequence.Periods[Mathf.Max(0, i - 1)].IsHot ? HeatClass : ColdClass;
            int turnsBeforeArrival = forecastedDay - (TConfig.I.StartDay + 1);
            // The apocalypse period is not queued here; its turn count is kept for the destiny
            // pass, and forecastedDay does not advance past it.
            if (sp.Season == Season.APOCALYPSE)
            {
                tmp_apocBossEventDay = turnsBeforeArrival;
            }
            else
            {
                if (turnsBeforeArrival > 0)
                {
                    PredictionType type = PredictionType.Destiny;
                    EventNature nature = EventNature.Season;
                    EventPrediction seasonPrediction = new EventPrediction(turnsBeforeArrival, sClass, nature, type);
                    if (LOG_START_VISIONS)
                        Debug.LogWarning($"Added SEASON-{nature.ToString().ToUpper()} at day {forecastedDay} (in {turnsBeforeArrival} turns): {seasonPrediction}");
                    seasonPrediction.InitDestiny();
                    AddToPredictionQueue(seasonPrediction, false);
                }

                forecastedDay += sp.ActualTurns;
            }
        }
    }
    
    /// <summary>
    /// Builds the whole fixed schedule of destiny predictions for a new game. It first lists forced
    /// days: an optional bootstrap day, one regular vision every DaysBetweenFirstDestinyEvents from
    /// DestinyStartOffset up to the apocalypse, extra days later on, and the apocalypse boss day.
    /// Each forced day may pull a Boss from the following 30 days and then gets a bootstrap,
    /// first-risk, omen or random ToBe prediction. The gap to the next forced day is then scanned
    /// for ScaleFlow omens that follow each scale's tick days, each omen with an optional follow-up
    /// Risk; apocalypse predictions come last.
    /// </summary>
    private void GenerateDestinyVisions()
    {
        // local funcs
        int ToTurnsBeforeArrival(int day)
        {
            // Inverse helpers: with StartDay 0, day 30 is 29 turns before arrival, and 29 turns
            // maps back to day 30.
            return day - (TConfig.I.StartDay + 1);
        }
    
        int ToDay(int turnsBeforeArrival)
        {
            return turnsBeforeArrival + (TConfig.I.StartDay + 1);
        }
        // end funcs
        
        Dictionary<EventClass, bool> seeded = new Dictionary<EventClass, bool>();
        // seeded marks the classes allowed for random ToBe and boss picks. The bootstrap, heat and
        // cold classes start seeded; any other class becomes seeded once an omen or destiny
        // prediction of it is placed.
        for (int i = 0; i < gameplayClassesList.Count; i++)
        {
            EventClass eClass = gameplayClassesList[i];
            seeded[eClass] = false;
        }
        seeded[Game.I.scalesHandler.chosenScenario.BootstrapClass] = true;
        seeded[HeatClass] = true;
        seeded[ColdClass] = true;
        
        // Every visionsPerInfraStep visions, infraStep grows by one.
        int daysBetweenVisions = GConfig.I.DaysBetweenFirstDestinyEvents;
        int visionsPerInfraStep = 8;
        int offset = GConfig.I.DestinyStartOffset;

        // Example: apocalypse at day 200, offset 20 and 15 days between visions give (200 - 20) /
        // 15 = 12 regular visions, plus one for the pre-apocalypse vision, so 13.
        int countOfEvents = (MonoSingleton<YearController>.I.DayApocalypseStarts - offset) / daysBetweenVisions;
        countOfEvents += 1; // Pre-Apocalypse

        // Boss event handled below by tmp_apocBossEventDay

        Dictionary<ScaleDefinition, List<int>> scaleTicks = Game.I.scalesHandler.GetScaleThreatScenarioTicks();
        
        // forcedDays collects days in insertion order and is not sorted. scaleTicks maps each
        // scale to the days its threat should step up; ticks are removed from the front as omens
        // are placed.
        int infraStep = 0;
        List<int> forcedDays = new List<int>();
        
        // The bootstrap day comes first in forcedDays: TurnsBeforeApocalypseVision plus
        // TurnsOfFirstBootstrapAfterProphecy, 6 more for the ElderID.Santa elder, and 1 more when
        // START_GAME_SPEEDUP is off.
        if (GameCutscenesHandler.SEPARATE_FIRST_EVENT_FROM_PROPHECY)
        {
            var turnsAfterProphecy = GConfig.I.TurnsOfFirstBootstrapAfterProphecy;
            if (Game.I.elderDefinitionHandler.IsCurrent(ElderID.Santa))
                turnsAfterProphecy += 6;

            if (START_GAME_SPEEDUP)
                forcedDays.Add(GConfig.I.TurnsBeforeApocalypseVision + turnsAfterProphecy);
            else
                forcedDays.Add(GConfig.I.TurnsBeforeApocalypseVision + 1 + turnsAfterProphecy);
        }

        for (int i = 0; i < countOfEvents; i++)
        {
            // In the demo only three early visions change: vision 0 moves to demoTurnsEventRisk,
            // vision 1 is dropped, and vision 2 moves to demoTurnsEventBoss. Later visions use the
            // normal schedule but get no extra days.
            if (GConfig.I.demoEnabled)
            {
                if (i == 0)
                {
                    Debug.Log($"Vision {i} in demo forced at turn {GConfig.I.demoTurnsEventRisk}");
                    forcedDays.Add(GConfig.I.demoTurnsEventRisk);
                    continue;
                }
                else if (i == 1)
                {
                    Debug.Log($"Vision {i} in demo SKIPPED");
                    continue;
                }
                else if (i == 2)
                {
                    Debug.Log($"Vision {i} in demo forced at turn {GConfig.I.demoTurnsEventBoss}");
                    forcedDays.Add(GConfig.I.demoTurnsEventBoss);
                    continue;
                }
            }
            
            // Regular spacing: with offset 20 and visions 15 days apart, the days are 20, 35, 50
            // and so on, except that START_GAME_SPEEDUP puts vision 0 at day 25.
            int estimatedDay = offset + daysBetweenVisions * i;
            
            if (i == 0 && START_GAME_SPEEDUP)
                estimatedDay = 25;

            forcedDays.Add(estimatedDay);
            if (LOG_START_VISIONS)
                Debug.LogWarning("Added event day " + estimatedDay + " for vision " + i);

            if (!GConfig.I.demoEnabled)
            {
                if (INFRA_EVENTS_AT_HIGHER_TURNS)
                {
                    // infraStep grows by one every visionsPerInfraStep visions, so infra events start
                    // at i % 4 == 0, then also at 2, then 1, then 3, as the game goes on.
                    int mod4 = i % 4;
                    // Example with offset 20 and 15 days between visions: infraStep becomes 1 only
                    // after vision 8, so the first extra day belongs to vision 12, at 20 + 180 +
                    // 15 / 3 = 205 with integer division.
                    int altDay = offset + daysBetweenVisions * i + daysBetweenVisions / 3;
                    if (mod4 == 0 && infraStep > 0 || 
                        mod4 == 2 && infraStep > 1 ||
                        mod4 == 1 && infraStep > 2 ||
                        mod4 == 3 && infraStep > 3)
                    {
                        forcedDays.Add(altDay);
                        if (LOG_START_VISIONS)
                            Debug.LogWarning("Added infra-event day " + altDay + " for vision " + i);
                    }
                }
                
                if (MULTIPLE_EVENTS_AT_HIGHER_TURNS)
                {
                    // Extra days go to visions 10, 14, 18 and so on, one day after their regular
                    // day.
                    if (i > 8 && (i + 2) % 4 == 0)
                    {
                        int altDay = offset + daysBetweenVisions * i + 1;
                        forcedDays.Add(altDay);
                        if (LOG_START_VISIONS)
                            Debug.LogWarning("Added higher multi event day " + altDay + " for vision " + i);
                    }
                }
            }

            // The increment comes after the checks above, so vision 8 itself still sees the old
            // step.
            if (i > 0)
            {
                if ((i % visionsPerInfraStep) == 0)
                    infraStep++;
            }
        }
        // Convert the apocalypse as Boss event
        forcedDays.Add(tmp_apocBossEventDay);
        
        // Convert the omens
        bool separatedFirstEvent = false;
        // The forced days are processed in insertion order. The omen scan below stops at the next
        // entry, so a gap whose next entry is not later gets no omens.
        for (int t = 0; t < forcedDays.Count; t++)
        {
            int engineForcedDay = forcedDays[t];
            int turnsBeforeArrival = ToTurnsBeforeArrival(engineForcedDay);
            if (turnsBeforeArrival < 0)
                continue; // skip those that fall before the start turn
            
            bool positivePredictionFound = false;
            EventPrediction destinyPred = null;
            bool bossJustPassed = false;
            
            // Once the bootstrap has been placed, a forced day one to three days after a boss day
            // gets no destiny prediction, though the omen scan still runs for its gap.
            if (separatedFirstEvent)
            {
                bool bossFound = false;
                for (int it = 1; it <= 3; it++)
                    if (MonoSingleton<YearController>.I.IsBossDay(engineForcedDay - it))
                        bossFound = true;

                if (bossFound)
                {
                    if (LOG_START_VISIONS)
                        Debug.LogWarning($"No risk at {engineForcedDay} as a Boss just passed by");
                    bossJustPassed = true;
                }
            }

            if (!bossJustPassed)
            {
                // WORKAROUND: if there is a prediction on the same day (for example a season is arriving), we want to avoid having two vision dots to float around on the same day
                if (nextPredictionsList.Any(pr => pr.turnsBeforeArrival == turnsBeforeArrival))
                {
                    // Shifted once by 5; if that day is also taken, AddToPredictionQueue moves the
                    // prediction on one turn at a time when it is queued.
                    turnsBeforeArrival += 5;
                    if (LOG_START_VISIONS)
                        Debug.LogWarning($"Moving at day {engineForcedDay}+5 as we have a Season at {engineForcedDay}");
                    engineForcedDay += 5;
                }
                
                // Looks for a boss day in the 30 days starting at this forced day and queues one
                // Boss prediction for the first one found, with a random seeded class.
                // positivePredictionFound is set only when the boss falls on the forced day
                // itself; otherwise the forced day still gets its own prediction below.
                for (int day = engineForcedDay; day < engineForcedDay + 30; day++)
                {
                    if (MonoSingleton<YearController>.I.IsBossDay(day))
                    {
                        var bClass = gameplayClassesList.Where(x => seeded[x]).ChooseOne(true);
                        // A temperature class becomes heat or cold according to the season on the
                        // boss day.
                        if (bClass.isTemperature)
                        {
                            bClass = Game.I.yearController.IsHotSeasonAt(day) ? HeatClass : ColdClass;
                            if (YearController.SeasonFromAbsDay(day) == Season.APOCALYPSE)
                                bClass = ColdClass; // Override, to be trolls
                        }
                        
                        if (GConfig.I.demoEnabled)
                        {
                            bClass = SerenityClass;
                        }
                        
                        // For the period at index 6 of the season sequence, the boss takes the
                        // scenario's bootstrap class instead of a random one.
                        var period = MonoSingleton<YearController>.I.SeasonSequence.PeriodAt(day);
                        int index = Array.IndexOf(MonoSingleton<YearController>.I.SeasonSequence.Periods, period);
                        if (index == 6)
                        {
                            bClass = Game.I.scalesHandler.chosenScenario.BootstrapClass;
                            if (bClass.isTemperature)
                            {
                                bClass = Game.I.yearController.IsHotSeasonAt(day) ? HeatClass : ColdClass;
                            }
                        }
                        
                        var efTurnsBeforeArrival = ToTurnsBeforeArrival(day);
                        destinyPred = new EventPrediction(efTurnsBeforeArrival, bClass, EventNature.Risk, PredictionType.Boss);
                        // A boss day already taken, by a season or by the same boss found from an
                        // earlier forced day, gets nothing more, so each boss day is queued at
                        // most once.
                        if (nextPredictionsList.Any(pr => pr.turnsBeforeArrival == efTurnsBeforeArrival))
                        {
                            break; // Just in case, as we have a Season at Boss-Day
                        }

                        // The boss strength bonus; ChooseNewEvents treats any positive bonus
                        // threat as a boss choice.
                        destinyPred.saveData.StrengthMod = GConfig.I.BossStrengthMod;
                        positivePredictionFound = engineForcedDay == day;
                        var finalThreat = Game.I.scalesHandler.GetScaleTargetValue(destinyPred.ScaleDef, destinyPred.PredictedArrivalTurn) + destinyPred.saveData.StrengthMod;
                        if (LOG_START_VISIONS)
                            Debug.LogWarning($"Added BOSS at day {day} (in {efTurnsBeforeArrival} turns) of nature {bClass.name} with strength mod {destinyPred.saveData.StrengthMod} and total threat {finalThreat}");
                        destinyPred.InitDestiny();
                        AddToPredictionQueue(destinyPred, false);
                        break;
                    }
                }

                // With separation on, the first forced day that gets this far becomes the
                // bootstrap: a ScaleFlow of the scenario's bootstrap class that cannot chain.
                if (GameCutscenesHandler.SEPARATE_FIRST_EVENT_FROM_PROPHECY && !separatedFirstEvent)
                {
                    separatedFirstEvent = true;
                    EventClass destinyClass = Game.I.scalesHandler.chosenScenario.BootstrapClass;
                    destinyPred = new EventPrediction(turnsBeforeArrival, destinyClass, EventNature.ScaleFlow, PredictionType.Destiny);
                    destinyPred.cannotChain = true;
                    seeded[destinyClass] = true;
                    positivePredictionFound = true;

                    if (LOG_START_VISIONS)
                        Debug.LogWarning($"Added BOOTSTRAP at {engineForcedDay} (in {turnsBeforeArrival} turns) of nature {destinyClass.name}");
                }

                // The second forced day (the first when separation is off) becomes the first
                // proper event, a ToBe of the bootstrap class. It replaces whatever destinyPred
                // held; a boss found above has already been queued.
                if (GameCutscenesHandler.SEPARATE_FIRST_EVENT_FROM_PROPHECY ? t == 1 : t == 0)
                {
                    // SECOND VISION - FIRST PROPER EVENT
                    EventClass destinyClass = Game.I.scalesHandler.chosenScenario.BootstrapClass;
                    destinyPred = new EventPrediction(turnsBeforeArrival, destinyClass, EventNature.ToBe, PredictionType.Destiny);
                    seeded[destinyClass] = true;
                    positivePredictionFound = true;

                    if (LOG_START_VISIONS)
                        Debug.LogWarning($"Added FIRST RISK at day {engineForcedDay} (in {turnsBeforeArrival} turns) of nature {destinyClass.name}");
                }
                else if (!SEPARATE_OMENS && !positivePredictionFound)
                {
                    // these will be Omens
                    for (int iClass = 0; iClass < gameplayClassesList.Count; iClass++)
                    {
                        // With omens not separated, the first gameplay class whose next tick is
                        // due by this day gets a ScaleFlow here, and its tick is consumed.
                        EventClass eClass = gameplayClassesList[iClass];
                        List<int> ticks = scaleTicks[scalesHandler.GetBalance(eClass.scale).scale];
                        if (ticks.HasElements() && ticks.First() <= engineForcedDay)
                        {
                            EventClass destinyClass = eClass;
                            if (destinyClass.isTemperature)
                            {
                                destinyClass = Game.I.yearController.IsHotSeasonAt(engineForcedDay) ? HeatClass : ColdClass;
                            }
                            destinyPred = new EventPrediction(turnsBeforeArrival, destinyClass, EventNature.ScaleFlow, PredictionType.Destiny);
                            if (LOG_START_VISIONS)
                                Debug.LogWarning($"Added OMEN at day {engineForcedDay} of nature {destinyClass.name}");

                            positivePredictionFound = true;
                            seeded[destinyClass] = true;
                            ticks.RemoveAt(0);
                            break;
                        }
                    }
                }

                bool skip = false;
                if (!positivePredictionFound)
                {
                    // Pick one at random, but no two toBe(s) on same domain
                    int closeTurns = 10;
                    // Otherwise a random seeded class is picked, leaving out any class whose scale
                    // (or any temperature scale, for a temperature class) already has a prediction
                    // in the 10 turns up to this one; when no class is left, the day is skipped.
                    List<EventPrediction> closePrevEvents = nextPredictionsList.LWhere(
                        pr => pr.turnsBeforeArrival >= (turnsBeforeArrival - closeTurns) && pr.turnsBeforeArrival <= turnsBeforeArrival);
                    EventClass todoClass = gameplayClassesList.Where(ec => 
                        seeded[ec] && 
                        closePrevEvents.Any(ev => ev.ScaleDef.ID == ec.scale.ID || (ev.ScaleDef.eventClass.isTemperature && ec.isTemperature)) == false).ChooseOne(true);
                    if (todoClass == null)
                    {
                        Debug.LogWarning($"Could not find a good ToDo class at {turnsBeforeArrival} due to others being too close! WE SKIP THIS ONE!");
                        skip = true;
                    }
                    else
                    {
                        if (todoClass.isTemperature)
                        {
                            todoClass = Game.I.yearController.IsHotSeasonAt(engineForcedDay) ? HeatClass : ColdClass;
                        }
                        if (LOG_START_VISIONS)
                            Debug.LogWarning("Chosen from seeded a ToBe: " + todoClass.name);
                        destinyPred = new EventPrediction(turnsBeforeArrival, todoClass, EventNature.ToBe, PredictionType.Destiny);
                    }
                }

                // A non-boss prediction arriving within BossPredictionTurns before a boss day is
                // dropped. When destinyPred is the boss itself, the add below finds it already
                // queued and AddToPredictionQueue returns without change.
                if (!skip && !destinyPred.Boss)
                {
                    bool hasBossTooClose = false;
                    for (int ib = 0; ib <= GConfig.BossPredictionTurns; ib++)
                        if (MonoSingleton<YearController>.I.IsBossDay(ToDay(destinyPred.turnsBeforeArrival + ib)))
                            hasBossTooClose = true;
                    if (hasBossTooClose)
                    {
                        Debug.LogWarning("Skip adding event just before a boss");
                        skip = true;
                    }
                }

                // No destiny prediction is added on or after the apocalypse start day.
                if (engineForcedDay >= MonoSingleton<YearController>.I.DayApocalypseStarts)
                {
                    skip = true;
                }
                
                if (!skip)
                {
                    destinyPred.InitDestiny();
                    if (LOG_START_VISIONS)
                    {
                        var finalThreat = Game.I.scalesHandler.GetScaleTargetValue(destinyPred.ScaleDef, destinyPred.PredictedArrivalTurn) + destinyPred.saveData.StrengthMod;
                        Debug.LogWarning($"Adding pred: {destinyPred} with threat {finalThreat}");
                    }
                    AddToPredictionQueue(destinyPred, false);
                }
            }
            
            // Add also omens if this class of Scale still needs ticks
            if (SEPARATE_OMENS && t < forcedDays.Count - 1)
            {
                // Omen scan: each day from this forced day up to, but not including, the next
                // forced day is tried in turn. Days below 30, days in the first winter (year 0)
                // and days below 45 are passed over. On other days, gameplay classes whose
                // earliest pending tick is due become candidates, sorted by that tick, and the
                // first one that passes every spacing check becomes an omen; at most one omen is
                // placed per day.
                var omenDay = forcedDays[t];
                while (omenDay < forcedDays[t + 1])
                {
                    if (omenDay >= 30)
                    {
                        var period = MonoSingleton<YearController>.I.SeasonSequence.PeriodAt(omenDay);
                        if (period.Season == Season.WINTER && period.Year == 0)
                        {
                            if (LOG_START_VISIONS)
                                Debug.LogWarning($"OMEN at day {omenDay} skipped as it is the first WINTER");
                        }
                        else if (omenDay < 45)
                        {
                            if (LOG_START_VISIONS)
                                Debug.LogWarning($"OMEN at day {omenDay} skipped as it is the first PAGE");
                        }
                        else
                        {
                            List<EventClass> candidateClasses = new List<EventClass>();
                            for (int iClass = 0; iClass < gameplayClassesList.Count; iClass++)
                            {
                                EventClass eClass = gameplayClassesList[iClass];
                                List<int> ticks = scaleTicks[eClass.scale];
                                if (ticks.HasElements() && ticks.First() <= omenDay)
                                {
                                    candidateClasses.Add(eClass);
                                }
                            }

                            candidateClasses.SortBy(x => scaleTicks[x.scale].First());

                            foreach (var eClass in candidateClasses)
                            {
                                var ticks = scaleTicks[eClass.scale];
                                EventClass destinyClass = eClass;
                                if (destinyClass.isTemperature)
                                {
                                    destinyClass = Game.I.yearController.IsHotSeasonAt(omenDay) ? HeatClass : ColdClass;
                                }

                                EventPrediction omenPred = new EventPrediction(omenDay, destinyClass, EventNature.ScaleFlow, PredictionType.Destiny);

                                // With HasDifficultyChangeVersion the spacing is tighter: 6 free
                                // turns after and 4 before another same-scale prediction, 4 days
                                // after a boss, and a boss look-ahead two turns shorter. Otherwise
                                // the values are 10, 5, 5 and the full BossPredictionTurns.
                                int emptyTurnsAfterOmen = VersionChecker.HasDifficultyChangeVersion ? 6 : 10;
                                int emptyTurnsBeforeOmen = VersionChecker.HasDifficultyChangeVersion ? 4 : 5;
                                int bossDeltaNoOmens = VersionChecker.HasDifficultyChangeVersion ? 4 : 5;
                                int bossPredictionTurns = VersionChecker.HasDifficultyChangeVersion ? GConfig.BossPredictionTurns - 2 : GConfig.BossPredictionTurns;
                                // Checks in order: no same-scale prediction from
                                // emptyTurnsBeforeOmen before to emptyTurnsAfterOmen after, no
                                // other prediction on the same turn, no other ScaleFlow within
                                // TooCloseOmensDelta, no boss in the next bossPredictionTurns and
                                // none in the previous bossDeltaNoOmens. A failure moves on to the
                                // next candidate class.
                                if (nextPredictionsList.Any(pr => IsSameScale(pr, omenPred) && 
                                                                  pr.turnsBeforeArrival >= omenPred.turnsBeforeArrival - emptyTurnsBeforeOmen && 
                                                                  pr.turnsBeforeArrival <= omenPred.turnsBeforeArrival + emptyTurnsAfterOmen))
                                {
                                    if (LOG_START_VISIONS)
                                        Debug.LogWarning($"OMEN at day {omenDay} of nature {destinyClass.name} cannot be placed as there are other events close of the same domain (delta -{emptyTurnsBeforeOmen} +{emptyTurnsAfterOmen})");
                                    continue; // let's see the next scale, if there are any (as the skip will happen automatically)
                                }
                                if (nextPredictionsList.Any(pr => pr.turnsBeforeArrival == omenPred.turnsBeforeArrival && pr != omenPred))
                                {
                                    if (LOG_START_VISIONS)
                                        Debug.LogWarning($"OMEN at day {omenDay} of nature {destinyClass.name} cannot be placed as it overrides another event");
                                    continue; // let's see the next scale, if there are any (as the skip will happen automatically)
                                }
                                if (nextPredictionsList.Any(pr => pr.IncomingNature == EventNature.ScaleFlow && 
                                                                  pr.turnsBeforeArrival >= omenPred.turnsBeforeArrival - TooCloseOmensDelta &&
                                                                  pr.turnsBeforeArrival <= omenPred.turnsBeforeArrival + TooCloseOmensDelta && pr != omenPred))
                                {
                                    if (LOG_START_VISIONS)
                                        Debug.LogWarning($"OMEN at day {omenDay} of nature {destinyClass.name} cannot be placed as another Omen is too close (delta -{TooCloseOmensDelta} +{TooCloseOmensDelta})");
                                    continue; // let's see the next scale, if there are any (as the skip will happen automatically)
                                }

                                bool hasBossTooClose = false;
                                for (int ib = 0; ib <= bossPredictionTurns; ib++)
                                    if (MonoSingleton<YearController>.I.IsBossDay(ToDay(omenPred.turnsBeforeArrival + ib)))
                                        hasBossTooClose = true;
                                if (hasBossTooClose)
                                {
                                    if (LOG_START_VISIONS)
                                        Debug.LogWarning($"OMEN at day {omenDay} of nature {destinyClass.name} cannot be placed as a boss is coming in {bossPredictionTurns}");
                                    continue; // let's see the next scale, if there are any (as the skip will happen automatically)
                                }

                                hasBossTooClose = false;
                                for (int ib = 0; ib <= bossDeltaNoOmens; ib++)
                                    if (MonoSingleton<YearController>.I.IsBossDay(ToDay(omenPred.turnsBeforeArrival - ib)))
                                        hasBossTooClose = true;
                                if (hasBossTooClose)
                                {
                                    if (LOG_START_VISIONS)
                                        Debug.LogWarning($"OMEN at day {omenDay} of nature {destinyClass.name} cannot be placed as a boss was found in " + bossDeltaNoOmens + " days before");
                                    continue; // let's see the next scale, if there are any (as the skip will happen automatically)
                                }

                                if (LOG_START_VISIONS)
                                {
                                    var expectedThreat = Game.I.scalesHandler.GetScaleTargetValue(omenPred.ScaleDef, omenPred.PredictedArrivalTurn + 1) + omenPred.saveData.StrengthMod;
                                    Debug.LogWarning($"OMEN at day {omenDay} ({omenPred.PredictedArrivalTurn}) of nature {destinyClass.name}. Sending threat to {expectedThreat}. ({ticks.Count - 1} remaining)");
                                }

                                omenPred.InitDestiny();
                                if (LOG_START_VISIONS)
                                {
                                    var finalThreat = Game.I.scalesHandler.GetScaleTargetValue(omenPred.ScaleDef, omenPred.PredictedArrivalTurn + 1) + omenPred.saveData.StrengthMod;
                                    Debug.LogWarning($"Adding pred: {omenPred} with threat {finalThreat}");
                                }
                                // Placing the omen seeds its class for random ToBe picks and
                                // consumes the scale's earliest tick.
                                AddToPredictionQueue(omenPred, false);
                                
                                // To push the growth right after an Omen...
                                seeded[destinyClass] = true;
                                ticks.RemoveAt(0);

                                bool hasAddedRiskEvs = false;
                                // Runs once. With ADD_RISK_AFTER_OMENS it tries a Risk of the same
                                // class 10, 9, 8, 7, 6 and then 5 days after the omen (for an omen
                                // on day 100: 110 down to 105). It keeps the first one that clears
                                // both boss windows, lands on a free turn, has no same-scale
                                // prediction between the omen and itself, and none within 5 turns.
                                // That Risk is queued with PredictionTurns as its vision turns.
                                for (int iomen = 0; iomen < 1; iomen++)
                                {
                                    if (ADD_RISK_AFTER_OMENS)
                                    {
                                        for (int idPush = 0; idPush <= 5; idPush++)
                                        {
                                            int deltaAfterOmen = (10 - idPush);
                                            int addedRiskTurn = GConfig.PredictionTurns;
                                            EventPrediction addedRiskPred = new EventPrediction(omenDay + deltaAfterOmen, destinyClass, EventNature.Risk, PredictionType.Risk);

                                            bool hasBossTooCloseCheck = false;
                                            for (int ib = 0; ib <= GConfig.BossPredictionTurns; ib++)
                                                if (MonoSingleton<YearController>.I.IsBossDay(ToDay(addedRiskPred.turnsBeforeArrival + ib)))
                                                    hasBossTooCloseCheck = true;

                                            if (hasBossTooCloseCheck == false)
                                            {
                                                hasBossTooCloseCheck = false;
                                                for (int ib = 0; ib <= bossDeltaNoOmens; ib++)
                                                    if (MonoSingleton<YearController>.I.IsBossDay(ToDay(addedRiskPred.turnsBeforeArrival - ib)))
                                                        hasBossTooCloseCheck = true;
                                                if (hasBossTooCloseCheck == false)
                                                {
                                                    if (!nextPredictionsList.Any(pr => pr.turnsBeforeArrival == addedRiskPred.turnsBeforeArrival && pr != omenPred))
                                                    {
                                                        if (!nextPredictionsList.Any(pr => IsSameScale(pr, addedRiskPred) && 
                                                                                           pr.turnsBeforeArrival >= omenDay && 
                                                                                           pr.turnsBeforeArrival <= addedRiskPred.turnsBeforeArrival && pr != omenPred))
                                                        {
                                                            if (nextPredictionsList.Any(pr => IsSameScale(pr, addedRiskPred) && 
                                                                                              pr.turnsBeforeArrival >= addedRiskPred.turnsBeforeArrival - 5 && 
                                                                                              pr.turnsBeforeArrival <= addedRiskPred.turnsBeforeArrival + 5 && pr != omenPred))
                                                            {
                                                                Debug.LogWarning($"OMEN at day {omenDay} of nature {destinyClass.name} cannot be placed as there are other events close");
                                                            }
                                                            else
                                                            {
                                                                addedRiskPred.InitDestiny();
                                                                AddToPredictionQueue(addedRiskPred, false, false, addedRiskTurn);
                                                                hasAddedRiskEvs = true;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                if (hasAddedRiskEvs == false && LOG_START_VISIONS)
                                {
                                    Debug.LogWarning($"No risk could be added after omen {omenPred}");
                                }
                                // Only one omen per day: the candidate loop stops after the first
                                // one is placed.
                                break;
                            }
                        }
                    }

                    omenDay += 1;
                }
            }
        }

        // Compares, for each gameplay class, the omens placed (temperature classes counted
        // together) with the scale's target value 5 days before the apocalypse; a mismatch is
        // reported only when LOG_START_VISIONS is on.
        for (int iClass = 0; iClass < gameplayClassesList.Count; iClass++)
        {
            EventClass eClass = gameplayClassesList[iClass];
            List<int> ticks = scaleTicks[eClass.scale];
            // count placed omens
            int count = AllPredictions.Count(x => x.IncomingNature == EventNature.ScaleFlow && (x.eventClass == eClass || (x.eventClass.isTemperature && eClass.isTemperature)));
            int shouldHaveCount = Game.I.scalesHandler.GetScaleTargetValue(eClass.scale, MonoSingleton<YearController>.I.DayApocalypseStarts - 5);
            if (LOG_START_VISIONS)
                Debug.LogWarning($"At the end of the game, the threat for {eClass.scale.name} should be {shouldHaveCount}" +
                                 $", we placed {count} Omens.");
            if (count != shouldHaveCount)
            {
                if (LOG_START_VISIONS)
                    Debug.LogError($"At the end... Could not place all Omens for scale {eClass.scale.name}: {shouldHaveCount - count} value left, {ticks.Count} ticks remaining");
            }
        }
        
        if (LOG_START_VISIONS)
        {
            int count = AllPredictions.Count(x => x.IncomingNature == EventNature.ScaleFlow || x.IncomingNature == EventNature.Risk);
            Debug.LogWarning("Total risks: " + count);
            count = AllPredictions.Count(x => x.IncomingNature == EventNature.ScaleFlow);
            Debug.LogWarning("Total omens: " + count);
            count = AllPredictions.Count(x => x.Boss);
            Debug.LogWarning("Total bosses: " + count);
        }

        // Each rolled apocalypse prediction gets DayApocalypseStarts added to its
        // turnsBeforeArrival, is marked apocalyptic with strength mod 1, and has its type set to
        // Apocalyptic between InitDestiny and DefineDestiny.
        foreach(EventPrediction ev in apocalypseController.RollEventPredictions())
        {
            int day = Game.I.yearController.DayApocalypseStarts;
            ev.turnsBeforeArrival = day + ev.turnsBeforeArrival;
            ev.apocaliptic = true;
            ev.saveData.StrengthMod = 1;
            ev.InitDestiny();
            ev.saveData.predType = PredictionType.Apocalyptic;
            ev.DefineDestiny();

            if (LOG_START_VISIONS)
                Debug.LogWarning($"Adding apocalypse: {ev}");
            AddToPredictionQueue(ev, false);
        }
    }

    /// <summary>
    /// Same scale by ID, or both scales belonging to temperature classes, so heat and cold count as
    /// one domain.
    /// </summary>
    private bool IsSameScale(EventPrediction p1, EventPrediction p2)
    {
        return p1.ScaleDef.ID == p2.ScaleDef.ID || (p1.ScaleDef.eventClass.isTemperature && p2.ScaleDef.eventClass.isTemperature);
    }

    /// <summary>
    /// True when a queued prediction other than ignorePred arrives between fromTurn and toTurn,
    /// both inclusive.
    /// </summary>
    private bool PredIsComing(int fromTurn, int toTurn, EventPrediction ignorePred)
    {
        foreach (EventPrediction pred in nextPredictionsList)
        {
            if (pred.turnsBeforeArrival >= fromTurn && pred.turnsBeforeArrival <= toTurn)
            {
                if (ignorePred == null || pred != ignorePred)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// First undefined destiny of the scale in queue order. Returns 0 both when there is none and
    /// when one arrives this turn.
    /// </summary>
    public int DaysToNextDestiny(ScaleDefinition scaleDef)
    {
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction pred = nextPredictionsList[i];
            if (pred.IsUndefinedDestiny && pred.ScaleDef == scaleDef)
                return pred.turnsBeforeArrival;
        }

        return 0;
    }
    
    /// <summary>
    /// Only a forced debug prediction makes StartGame queue anything; the event log is opened
    /// either way.
    /// </summary>
    public void StartGame()
    {
        if (!GConfig.I.EnabledEvents) return;

        if (nextForcedDebugPrediction != null && nextForcedDebugPrediction.eventClass.NotNull())
        {
            TestForNewPredictions();
        }

        StartLogging();
    }

    /// <summary>
    /// Starts each child logic's destroy coroutine, then empties every list at once, including the
    /// visible and hidden exclusive tags, without waiting for those coroutines.
    /// </summary>
    public void ClearAllEvents()
    {
        if (!GConfig.I.EnabledEvents) return;
        
        foreach (EventLogic childLogic in GetComponentsInChildren<EventLogic>())
        {
            StartCoroutine(childLogic.DestroyEventLogicCO());
        }

        currentActiveEventLogics.Clear();
        nextPredictionsList.Clear();
        activePredictionsList.Clear();
        pastPredictionsList.Clear();
        pastEventsList.Clear();
        exclusiveTagsList.Clear();
        saveData.hiddenExclTagsList.Clear();
    }
    
    /// <summary>
    /// Like ClearAllEvents, but also clears the predictions UI and keeps the past predictions, past
    /// events and tags.
    /// </summary>
    public void ClearCurrentEvents()
    {
        foreach (EventLogic childLogic in GetComponentsInChildren<EventLogic>())
        {
            StartCoroutine(childLogic.DestroyEventLogicCO());
        }

        predictionsListGUI.Clear();
        currentActiveEventLogics.Clear();
        nextPredictionsList.Clear();
        activePredictionsList.Clear();
    }
    
    /// <summary>
    /// The choice logs are emptied, then visions are generated before the initial events start.
    /// </summary>
    public void InitialiseNewGameStart()
    {
        CompleteChoices = string.Empty;
        CompleteChoiceStatus = string.Empty;
        
        GenerateInitialVisions();
        LoadInitialEvents();
    }

    /// <summary>
    /// Starts the inspector's initial events plus every event granted by StartingEventsElderTrait
    /// traits. Weather events go through ForceWeatherEventWithPrediction on the start day so they
    /// show as a prediction; the rest run without animation.
    /// </summary>
    private void LoadInitialEvents()
    {
        if (!GConfig.I.EnabledEvents) return;
        
        List<EventDefinition> list = new List<EventDefinition>();
        list.AddRange(initialAlreadyActiveEvents);
        foreach (var t in Game.I.elderDefinitionHandler.GetTraitsFast<StartingEventsElderTrait>())
        {
            StartingEventsElderTrait tr = (StartingEventsElderTrait)t;
            list.AddRange(tr.StartEvents);
        }
        
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].IsWeather())
            {
                ForceWeatherEventWithPrediction(list[i], TConfig.I.StartDay);
            }
            else
            {
                ForceEventExecution(list[i], false);
            }
        }
    }

    /// <summary>
    /// After a save is loaded: clears the initial prediction sequence unless it is forced, and lets
    /// the predictions UI restore itself.
    /// </summary>
    public IEnumerator InitialisePostLoad()
    {
        if (!GConfig.I.EnabledEvents) yield break;
        
        if (!GConfig.I.UseForcedEventSequence)
        {
            initialPredictionsSequence.Clear();
        }

        yield return predictionsListGUI.InitialisePostLoad();
    }

    public void EndGame()
    {
        if (!GConfig.I.EnabledEvents) return;
        
        EndLogging();
    }

    /// <summary>
    /// End-of-turn entry point. Before predictions start it does nothing unless something is forced
    /// or queued. Otherwise the order is: maybe add predictions, count the queue down and prepare
    /// any arriving event, decrease the running events' turns, refresh the UI, and mark the
    /// dequeued prediction as passed.
    /// </summary>
    public void CheckForNewEvents()
    {
        if (!GConfig.I.EnabledEvents) return;
        PrintScaleTargets();
        _hasPreparedEvent = false;

        if (Game.CurrentDay < GConfig.I.TurnsBeforePredictionsStart && 
            !HasSomeForcedEvent && !HasSomeForcedPrediction && nextPredictionsList.Count == 0)
        {
            return;
        }

        TestForNewPredictions();

        TestWhetherAnEventIsComingTonight();

        DecreaseActiveEventsRemainingTurns();

        predictionsListGUI.UpdateAllPredictions_EndOfTurn();
        
        if (justPassedPrediction != null)
            justPassedPrediction.SetPassed();
    }

    private void PrintScaleTargets()
    {
        if (DConfig.I.eventTargetThreatVerbose)
        {
            string s = "Target Threats";
            for (int i = 0; i < scalesHandler.GameplayScales.Count; i++)
            {
                ScaleDefinition scaleDef = scalesHandler.GameplayScales[i];
                s += $"\n{scaleDef.name}: {scalesHandler.GetScaleTargetValue(scaleDef)}";
            }

            Debug.Log(s);
        }
    }

    private void Update()
    {
    }
    
    /// <summary>
    /// Start-of-day step: stops logics whose turns have run out and refreshes the predictions UI.
    /// </summary>
    void StartNewDay()
    {
        if (!GConfig.I.EnabledEvents) return;
        
        RemoveExpiredActiveEvents();
        predictionsListGUI.UpdateAllPredictions_StartOfTurn();
    }

    /// <summary>
    /// Iterates backwards and only starts stop coroutines; StopEventLogicCO removes each logic from
    /// currentActiveEventLogics after its animations.
    /// </summary>
    private void RemoveExpiredActiveEvents()
    {
        for (int i = currentActiveEventLogics.Count - 1; i >= 0; i--)
        {
            EventLogic el = currentActiveEventLogics[i];
            if (el.HasFinishedRemainingTurns())
            {
                StartCoroutine(StopEventLogicCO(el));
            }
        }
    }

    private void DecreaseActiveEventsRemainingTurns()
    {
        for (int i = currentActiveEventLogics.Count - 1; i >= 0; i--)
        {
            currentActiveEventLogics[i].DecreaseRemainingTurns();
        }
    }

    /// <summary>
    /// Runs once per game. It exits when the apocalypse is disabled, has already arrived, or is not
    /// yet due. When doomsday is called, it zooms to the doomsday building, plays the ominous bell,
    /// ruins the building and forces the scales to the threat target. Then it records the arrival,
    /// replaces the queue with the apocalypse predictions, animates them, adds mini apocalypses
    /// when VersionChecker.GameUniqueVersion is at least 103, and triggers onStartApocalypse.
    /// </summary>
    public IEnumerator HandleApocalypseIncomingCO()
    {
        if (!GConfig.I.EnabledApocalypse)
            yield break;
        
        if(apocalypseController.Arrived)
            yield break;

        if (!apocalypseController.ApocalypseShouldStart())
            yield break;

        if (apocalypseController.DoomsdayIsCalled())
        {
            // Takes the first current building whose definition ID is DOOMSDAY_BUILDING_ID.
            Building apocBuilding = null;
            for (int i = 0; i < Game.I.buildingsHandler.currentBuildings.Count; i++)
            {
                Building b = Game.I.buildingsHandler.currentBuildings[i];
                if (b.definition.ID == ApocalypseController.DOOMSDAY_BUILDING_ID)
                {
                    apocBuilding = b;
                    break;
                }
            }
            
            yield return Game.I.cameraZoomer.ZoomFollowCO(apocBuilding.transform, false);
            MonoSingleton<AudioController>.I.Play("ominous_bell");
            yield return new WaitForSeconds(2f);
            apocBuilding.Ruin();
            yield return new WaitForSeconds(4f);
            
            TConfig.I.ForceScalesAtThreatTarget(GConfig.I.TurnApocalypseForcefullyStarts);
        }

        apocalypseController.Arrived = true;
        apocalypseController.DayOfArrival = Game.CurrentDay;
        
        Game.I.statisticsHandler.Increment(StatisticType.N_APOCALYPSE_REACHED);

        yield return PredictApocalypseEventsCO();
        yield return apocalypseController.AnimateIncomingCO();

        if (VersionChecker.GameUniqueVersion >= 103)
        {
            foreach(EventPrediction ev in apocalypseController.RollMiniApocalypses())
            {
                ev.InitDestiny();
                ev.apocaliptic = true;
                ev.saveData.predType = PredictionType.ApocalypticMini;
                ev.DefineDestiny();

                if (LOG_START_VISIONS)
                    Debug.LogWarning($"Adding mini apocalypse: {ev}");
                AddToPredictionQueue(ev, false);
            }
        }
        
        Game.I.onStartApocalypse.Trigger();
    }

    /// <summary>
    /// Runs the ending once: it exits when the apocalypse is disabled, already finished or not yet
    /// due; otherwise it marks it finished before animating, so a second call exits early.
    /// </summary>
    public IEnumerator HandleApocalypseEndingCO()
    {
        if (!GConfig.I.EnabledApocalypse)
            yield break;
        
        if(apocalypseController.Finished)
            yield break;

        if (!apocalypseController.ShouldFinishNow())
            yield break;
        
        apocalypseController.Finished = true;

        yield return apocalypseController.AnimateEndingCO();
        
        Game.I.onResetApocalypse.Trigger();
    }
    
    /// <summary>
    /// Removes every non-apocalyptic prediction from the queue and every prediction from the UI,
    /// then shifts the apocalyptic ones by TurnApocalypseForcefullyStarts minus the arrival day:
    /// forced start 220 and arrival 200 move a prediction at 30 turns to 10.
    /// DirectAddNewPredictionCO's queue add does nothing for predictions already queued, so only
    /// its visual part runs.
    /// </summary>
    public IEnumerator PredictApocalypseEventsCO()
    {
        Game.I.eventController.nextPredictionsList.RemoveAll(x => x.apocaliptic == false);
        // Walked as an array snapshot, so the removals cannot disturb the iteration.
        IUIPrediction[] predictions = Game.I.uiPredictionList.UIPredictions.ToArray();
        foreach (var p in predictions)
            yield return Game.I.uiPredictionList.RemovePredictionCO(p);
        Game.I.scalesHandlerGUI.CheckAllBalanceVisibility();

        EventPrediction[] apocalypsePredictions = Game.I.eventController.nextPredictionsList.Where(x => x.apocaliptic).ToArray();
        int deltaDays = GConfig.I.TurnApocalypseForcefullyStarts - apocalypseController.DayOfArrival;
        for (int i = 0; i < apocalypsePredictions.Length; i++)
        {
            EventPrediction prediction = apocalypsePredictions[i];
            prediction.turnsBeforeArrival = prediction.turnsBeforeArrival - deltaDays;
            yield return new WaitForSeconds(0.5f);
            // Started without waiting, half a second apart, so the insertion animations overlap;
            // the final 4-second wait gives them time to finish.
            StartCoroutine(DirectAddNewPredictionCO(prediction));
        }

        yield return new WaitForSeconds(4f);
    }

    public bool ApocalypseIsFinished()
    {
        return apocalypseController.Finished;
    }

    public bool ApocalypseHasArrived()
    {
        if (apocalypseController == null) return false;
        return apocalypseController.Arrived;
    }

    public bool ApocalypseIsOn => ApocalypseHasArrived() && !ApocalypseIsFinished();

    /// <summary>
    /// Adds at most one prediction source per call, in priority order: a debug prediction, a forced
    /// prediction, the initial sequence, then the random minor and random checks. Nothing is added
    /// once the apocalypse has arrived, and only the forced and initial sources work in the
    /// tutorial scene.
    /// </summary>
    void TestForNewPredictions()
    {
        PossibleNextPredictions.Clear();
        
        if(apocalypseController.Arrived)
            return;
        
        // Test if we input a forced debug prediction (for testing purposes)
        EventPrediction dNextPrediction = NextDebugPrediction();
        if (dNextPrediction != null && dNextPrediction.eventClass.NotNull())
        {
            Debug.LogError("PREDICTING FORCED: " + dNextPrediction.GetAvailableName());
            AddToPredictionQueue(dNextPrediction, false);
            return;
        }
        
        // Test if we input a forced prediction
        if (forcedNextPrediction != null && forcedNextPrediction.eventClass.NotNull())
        {
            AddToPredictionQueue(forcedNextPrediction, false);
            forcedNextPrediction = null;
            return;
        }
        
        // Test initial predictions conditions
        if (initialEventsSequenceIndex < initialPredictionsSequence.Count)
        {
            // While entries remain, a day that does not match the entry's day adds nothing, and
            // random predictions stay off.
            InitialPrediction initial = initialPredictionsSequence[initialEventsSequenceIndex]; 
            if (Game.CurrentDay == GConfig.I.TurnsBeforePredictionsStart + initial.predictionTurnDelta)
            {
                DLog("We force the event prediction to play " + initial.prediction.GetAvailableName());
                initial.prediction.turnsBeforeArrival = GConfig.PredictionTurns;
                AddToPredictionQueue(initial.prediction, false);
                initialEventsSequenceIndex++;
                return;
            }
            else
            {
                DLog("No event forced, following current initial predictions list");
                return;
            }
        }

        // Everything is ruled out when in a tutorial scene
        if (Config.IN_TUTORIAL_SCENE)
            return;
        
        // We check the mini event prediction randomization first, as it is the most common
        CheckRNDMinorPrediction();
        
        // Check whether it's time to add a new prediction
        CheckRNDPrediction();
    }
    
    /// <summary>
    /// With TConfig.eventsEachDay every gate is skipped and a minor is added each turn. Otherwise
    /// it needs the apocalypse not to have arrived, minor predictions enabled, the Events_Minor
    /// mechanic, and two tutorial sections completed, followed by a controlled roll at
    /// RNDLuckyMinorPredictionChance, tripled by the MoreMiniEvents trait.
    /// </summary>
    private void CheckRNDMinorPrediction()
    {
        if (!TConfig.I.eventsEachDay)
        {
            if(apocalypseController.Arrived)
                return;

            if (!GConfig.I.EnableRNDLuckyMinorPredictions)
                return;

            if (!MonoSingleton<MechanicsHandler>.I.HasUnlocked("Events_Minor", false))
                return;

            if (!Game.I.tutorialController.IsSectionCompleted(TutorialController.TutorialSection.FirstEventPredicted))
                return;

            if (!Game.I.tutorialController.IsSectionCompleted(TutorialController.TutorialSection.RiskArrival))
                return;
            
            float chance = GConfig.I.RNDLuckyMinorPredictionChance;
            if (Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.MoreMiniEvents))
                chance *= 3;
            if (!CRandom.I.RollControlled(chance))
                return;
        }

        // The minor belongs to a random non-ANY class whose scale balance is enabled and arrives
        // next turn; it is dropped when that turn is taken, since skipIfDayIsOccupied is true.
        var candidateClasses = gameplayClassesList.Where( x => x.isAny == false && Game.I.scalesHandler.GetBalance(x.scale).saveData.Enabled);
        EventPrediction rndMinorLuckyPred = new EventPrediction(1, candidateClasses.ChooseOne(true), EventNature.Minor, PredictionType.Minor);
        AddToPredictionQueue(rndMinorLuckyPred, true);

    }
    
    /// <summary>
    /// Random Risk prediction. It is skipped after the apocalypse, when disabled, or when the
    /// vision range already holds ThresholdForRndPredictions predictions. Otherwise the chooser
    /// decides whether one is due and its class, and ChooseRndPredictionEventNature picks the
    /// nature.
    /// </summary>
    void CheckRNDPrediction()
    {
        // Do not add if the apocalypse is already here!
        if(apocalypseController.Arrived)
            return;
        
        // Could just be disabled for debug purposes
        if (!GConfig.I.EnableRNDPredictions)
            return;
        
        // Don't add new predictions if we already have some coming up soon
        if (!CanSupportMoreRNDPredictions())
            return;
        
        bool hasPrediction;
        EventClass eventClass;
        bool forcedPred;
        ChooseRndPredictionEventClass(out hasPrediction, out eventClass, out forcedPred);
        
        if(hasPrediction == true)
        {
            EventPrediction rndPred = new EventPrediction(GConfig.PredictionTurns, eventClass, ChooseRndPredictionEventNature(eventClass), PredictionType.Risk);
            Debug.LogWarning($"Added RND prediction {rndPred}");
            AddToPredictionQueue(rndPred);
        }
    }

    /// <summary>
    /// Adds a circumstantial Risk prediction when the chooser asks for one. That happens only
    /// before the apocalypse, while the arrival would still come before the apocalypse day, when
    /// enabled, once visions have started, and after the RiskArrival tutorial section.
    /// </summary>
    public void CheckCircumstantialPredictions()
    {
        if(apocalypseController.Arrived)
            return;

        if (Game.CurrentDay + GConfig.I.CircumstantialPredictionTurns >= MonoSingleton<YearController>.I.DayApocalypseStarts)
            return;

        if (!GConfig.I.EnableCircumstantialPredictions)
            return;

        if (!PredictionsAreEnabled())
            return;

        if (!Game.I.tutorialController.IsSectionCompleted(TutorialController.TutorialSection.RiskArrival))
            return;
        
        bool hasPrediction;
        EventClass eventClass;
        eventClassChooser.ChooseCircumstanceEventClass(out hasPrediction, out eventClass);
        
        if(hasPrediction == true)
        {
            PredictionType type = PredictionType.Circumstantial;
            EventPrediction predictedPrediction = new EventPrediction(GConfig.I.CircumstantialPredictionTurns, eventClass, EventNature.Risk, type);
            Debug.LogWarning($"Added CIRCUMSTANTIAL prediction {predictedPrediction}");
            AddToPredictionQueue(predictedPrediction);
        }
        
    }
    
    /// <summary>
    /// Builds the options for a steering vision: NSteeringVisions predictions (one when the augur
    /// choice is off), each carrying one of the chosen events and that event's nature, or None when
    /// the event is null.
    /// </summary>
    public List<EventPrediction> PreparePossiblePredictions(int turnsBeforeArrival, EventClass chosenClass, EventNature chosenNature)
    {
        int predsNum = GConfig.I.NSteeringVisions;
        if (!GConfig.I.EnableAugurChoice)
        {
            predsNum = 1;
        }
        
        List<EventPrediction> predictions = new List<EventPrediction>();

        EventPrediction basePrediction = new EventPrediction(turnsBeforeArrival, chosenClass, chosenNature, PredictionType.Risk);
        List<EventDefinition> evs = ChooseNewEventsForPrediction(basePrediction, predsNum);

        for (int i = 0; i < evs.Count; i++)
        {
            EventDefinition ev = evs[i];
            EventPrediction newPred = new EventPrediction(basePrediction.turnsBeforeArrival, 
                basePrediction.eventClass, basePrediction.nature, PredictionType.Risk);
            newPred.Event = ev;
            newPred.nature = ev != null ? ev.Nature : EventNature.None;
            predictions.Add(newPred);
        }

        return predictions;
    }
    
    public void ChooseRndPredictionEventClass(out bool predicting, out EventClass chosenClass, out bool forcedPred)
    {
        // Randomly choose a new class to respond to energy imbalances
        // This takes into account which impacting scales are top, bottom, stable and if there are any existing predictions
        eventClassChooser.ChoosePredictionEventClass(out predicting, out chosenClass, out forcedPred);
    }

    /// <summary>
    /// Never before predictions start; afterwards, true while fewer than ThresholdForRndPredictions
    /// queued predictions arrive in vision range.
    /// </summary>
    public bool CanSupportMoreRNDPredictions()
    {
        if (Game.CurrentDay < GConfig.I.TurnsBeforePredictionsStart)
            return false;
        
        return nextPredictionsList.Count(ep => ep.ArrivesInVisionRange) < GConfig.I.ThresholdForRndPredictions;
    }

    /// <summary>
    /// Counts only undefined destinies; both variants match on the exact class and on vision range
    /// plus delta.
    /// </summary>
    public bool ArrivesInVisionRangePlusDelta_DestinyOnly(EventClass eClass)
    {
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction pred = nextPredictionsList[i];

            if (pred.eventClass == eClass && pred.IsUndefinedDestiny && pred.GetArrivesInVisionRangePlusDelta())
                return true;
        }

        return false;
    }

    public bool ArrivesInVisionRangePlusDelta(EventClass eClass)
    {
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction pred = nextPredictionsList[i];

            if (pred.eventClass == eClass && pred.GetArrivesInVisionRangePlusDelta())
                return true;
        }

        return false;
    }

    /// <summary>
    /// Every path returns 1; the middle branch only adds a log line.
    /// </summary>
    float GetEventAppearChance()
    {
        if (TConfig.I.eventsEachDay) return 1;

        if (GConfig.I.firstEventAlwaysHappens && Game.CurrentDay == GConfig.I.TurnsBeforePredictionsStart)
        {
            DLog($"Events start at day {GConfig.I.TurnsBeforeEventsStart} and the first is predicted asap: now!!");
            return 1;
        }

        return 1;
    }

    /// <summary>
    /// Central queue insert; queuing the same object again does nothing. With testing values and a
    /// positive StartDay, predictions arriving before that day are dropped. visionTurns 0 means the
    /// prediction's default. Then other predictions on the same turn are either removed
    /// (overrideExisting), or the new one steps forward a turn at a time until its turn is free, or
    /// it is dropped when skipIfDayIsOccupied. Example: with turns 5 and 6 taken, a new one at 5
    /// ends at 7.
    /// </summary>
    public void AddToPredictionQueue(EventPrediction ep, bool skipIfDayIsOccupied = false, bool overrideExisting = false, int visionTurns = 0)
    {
        if (nextPredictionsList.Contains(ep))
            return;

        if (TConfig.I.allowTestingValues && TConfig.I.StartDay > 0 && ep.PredictedArrivalTurn < TConfig.I.StartDay)
            return;

        if (visionTurns == 0) visionTurns = ep.DefaultVisionPredictionTurns;
        ep.saveData.visionTurns = visionTurns;
        
        if (overrideExisting)
        {
            nextPredictionsList.RemoveAll(pr => pr.turnsBeforeArrival == ep.turnsBeforeArrival && pr != ep);
        }
        while (nextPredictionsList.Any(pr => pr.turnsBeforeArrival == ep.turnsBeforeArrival && pr != ep))
        {
            if (skipIfDayIsOccupied) return;
            ep.turnsBeforeArrival++;
        }

        nextPredictionsList.Add(ep);
        // After queuing, a UID is registered, an event already known for the prediction hides its
        // exclusive branch siblings, and the prediction statistic is counted unless a save is
        // loading.
        ep.RegisterUID();
        
        if (ep.PredictedAlsoTheEvent())
        {
            AddExclusiveBranching(ep.Event, true);
        }

        if (Game.I.IsCurrentlyLoading == false)
        {
            Game.I.statisticsHandler.Increment(StatisticType.N_EVENTS_PREDICTED);
        }
    }

    /// <summary>
    /// Looks in the queue, then the active, then the past predictions; UID 0 means no prediction
    /// and returns null at once.
    /// </summary>
    public EventPrediction GetPredictionByUID(int UID)
    {
        if (UID == 0) return null;
        EventPrediction res = null;
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction ep = nextPredictionsList[i];
            if (ep.saveData.UID == UID)
            {
                res = ep;
                break;
            }
        }

        if (res == null)
        {
            for (int i = 0; i < activePredictionsList.Count; i++)
            {
                EventPrediction ep = activePredictionsList[i];
                if (ep.saveData.UID == UID)
                {
                    res = ep;
                    break;
                }
            }
        }

        if (res == null)
        {
            for (int i = 0; i < pastPredictionsList.Count; i++)
            {
                EventPrediction ep = pastPredictionsList[i];
                if (ep.saveData.UID == UID)
                {
                    res = ep;
                    break;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Steering vision: needs visions to have started and at least one option. The choice is made
    /// by the player through the augur message, or at random when the augur choice is off, and is
    /// stored in visionChosenPrediction; pending visions are shown before the vision ends.
    /// </summary>
    public IEnumerator StartSteeringCO(List<EventPrediction> possiblePredictions)
    {
        if (!PredictionsAreEnabled())
            yield break;
        
        if (!possiblePredictions.HasElements())
            yield break;
        
        Elder elder = Game.I.elder;
        yield return elder.StartVision();

        yield return Game.I.GameCutscenesHandler.CutsceneVisionCO();
        
        Vector3 point = CameraZoomer.I.CurrentZoomPos;
        yield return CameraZoomer.I.ZoomToCO(point + Vector3.down * 1f, false);

        if (GConfig.I.EnableAugurChoice)
        {
            yield return Game.I.augurMessage.PoseChoiceCO(possiblePredictions, i =>
            {
                visionChosenPrediction = possiblePredictions[i];
            });
        }
        else
        {
            visionChosenPrediction = possiblePredictions.ChooseOne(true);
        }
        
        yield return ShowPendingVisionsCO();
        
        yield return elder.StopVision();
    }

    /// <summary>
    /// Shows, inside one vision sequence, every queued prediction that must be shown. Visions count
    /// as started one day early here (offset -1), or at any time when jumping to the next day. The
    /// cutscene and elder animations are skipped in fast-pass or skip-cutscene mode.
    /// </summary>
    public IEnumerator ShowPendingVisionsCO(bool withStartTime = false)
    {
        if (!TConfig.I.JumpToThisDayNextTurn &&
            !PredictionsAreEnabled(-1))
            yield break;
            
        EventPrediction nextToShow = null;
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction p = nextPredictionsList[i];
            if (MustShowVision(p))
            {
                nextToShow = p;
                break;
            }
        }
        
        if (nextToShow == null)
            yield break;
        
        if (withStartTime && !TConfig.I.SuperFastPassTurn_PrepareAnims && !TConfig.I.SkipCutscenes)
            yield return new WaitForSeconds(GConfig.I.VisionStartTime);
        
        // Marks that the oracle has appeared before any animation plays, so the flag is set even
        // when the animations are skipped.
        _theOracleHasAppeared = true;
        Elder elder = Game.I.elder;
        Game.I.scalesHandlerGUI.SetPhaseShown(false, true);

        if (!TConfig.I.SuperFastPassTurn_PrepareAnims && !TConfig.I.SkipCutscenes)
            yield return Game.I.GameCutscenesHandler.ProphecyVisionIncomingCO(nextToShow);

        if (!TConfig.I.SuperFastPassTurn_PrepareAnims && !TConfig.I.SkipCutscenes)
            yield return elder.StartVision();

        // Iterates a copy because yields inside the loop let other code change the queue.
        List<EventPrediction> currentPredictions = new List<EventPrediction>(nextPredictionsList);
        for (int iPred = 0; iPred < currentPredictions.Count; iPred++)
        {
            EventPrediction p = currentPredictions[iPred];
            if (MustShowVision(p))
                yield return VisualAddNewPredictionCO(p);
        }

        if (!TConfig.I.SuperFastPassTurn_PrepareAnims && !TConfig.I.SkipCutscenes)
            yield return elder.StopVision();
    }

    /// <summary>
    /// A prediction is shown once: not when its UI already exists, not when its scale balance is
    /// disabled, and not for the ElderID.Santa elder beyond turn 100; otherwise only when it
    /// arrives in vision range.
    /// </summary>
    private bool MustShowVision(EventPrediction prediction)
    {
        if (Game.I.elderDefinitionHandler.IsCurrent(ElderID.Santa) && prediction.PredictedArrivalTurn > 100)
            return false;
        
        if (predictionsListGUI.HasPrediction(prediction))
            return false;
        
        if (Game.I.scalesHandler.GetBalance(prediction.ScaleDef).saveData.Enabled == false)
            return false;
        
        if (prediction.ArrivesInVisionRange)
            return true;

        return false;
    }

    public IEnumerator DirectAddNewPredictionCO(EventPrediction prediction)
    {
        if (Config.IN_TUTORIAL_SCENE) yield break;
            
        // Queues, then animates; the queue add does nothing if the prediction is already queued.
        AddToPredictionQueue(prediction,false);
        yield return VisualAddNewPredictionCO(prediction);
    }

    /// <summary>
    /// Inserts the UI entry, flies the prediction's IncomingVisionIcon from the elder to it, and
    /// animates the insertion; a null UI entry ends the coroutine without any animation.
    /// </summary>
    private IEnumerator VisualAddNewPredictionCO(EventPrediction prediction, bool fastAnimation = true)
    {
        UIScalesHandler slh = Game.I.scalesHandlerGUI;
        IUIPrediction uiPrediction = predictionsListGUI.InsertNewEventPrediction(prediction);
        if (uiPrediction == null)
            yield break;
        UIScaleBalance uiBalance = slh.GetUIScaleBalance(uiPrediction);
        Sprite spriteToShow = prediction.eventClass.GetSmallBadClassSprite();

        spriteToShow = prediction.IncomingVisionIcon;

        Elder elder = Game.I.elder;
        yield return Game.I.scalesHandlerGUI.ShowOracleSpriteCO(elder.transform, spriteToShow);

        uiBalance.SetVisible(true);
        uiBalance.SquashClassImageUI();

        yield return predictionsListGUI.AnimateInsertionOfPredictionCO(uiPrediction, fastAnimation);
    }

    /// <summary>
    /// Debug helper; the choice also stores the event on ep.
    /// </summary>
    public void TestChooseEventForPrediction(EventPrediction ep)
    {
        EventDefinition eventDef = ChooseNewEventForPrediction(ep);
        Debug.LogError("Chosen: " + eventDef.name);
    }

    /// <summary>
    /// Nightly arrival check. Test and debug events are queued first. Every queued prediction then
    /// counts down, and each one that triggers (every one, while any forced event exists) gets an
    /// event chosen and its logic prepared, with fallbacks when preparation fails. At most one
    /// prediction is dequeued: the one found for the last triggering prediction that got an event.
    /// </summary>
    void TestWhetherAnEventIsComingTonight()
    {
        // Check for specific forced debug event
        if (TConfig.I.useTestEventNextTurn)
        {
            TConfig.I.useTestEventNextTurn = false;
            // A one-turn Risk carrying the test event, inserted over any prediction on that turn.
            var predForced = new EventPrediction(1, TConfig.I.testEvent, PredictionType.Risk);
            ForceInsertNewEventPrediction(predForced, true);
        }
        if (HasSomeForcedDebugEvents())
        {
            Debug.LogError("Adding debug event: " + forcedDebugEvents[forcedDebugEventSequentialIndex].name);
            // Added straight to the list, bypassing AddToPredictionQueue's same-turn and UID
            // handling.
            nextPredictionsList.Add(new EventPrediction(1, forcedDebugEvents[forcedDebugEventSequentialIndex], PredictionType.Risk));
            forcedDebugEventSequentialIndex++;
        }
        
        // Check for other forced prediction events
        EventPrediction arrivedPrediction = null;
        if (HasSomePredictions())
        {
            todayEvents.Clear();
            incomingPredictions.Clear();

            for (int i = 0; i < nextPredictionsList.Count; i++)
            {
                EventPrediction eventPrediction = nextPredictionsList[i];

                eventPrediction.Countdown();
                if (eventPrediction.ShouldTrigger() || HasSomeForcedEvent)
                {
                    eventPrediction.RegisterArrivalDay();

                    // Set before the choice because ChooseNewEvents reads it.
                    incomingPrediction = eventPrediction;
                    incomingPredictions.Add(eventPrediction);
                    DLog(eventPrediction.GetAvailableName() + " event is coming!");

                    // Choose whether a new event is coming and with which nature/class, in relation to which scales etc
                    EventDefinition incomingEvent = ChooseNewEventForPrediction(eventPrediction);

                    if (incomingEvent != null)
                    {
                        // Find returns the first queued prediction holding that event.
                        arrivedPrediction = nextPredictionsList.Find(pred => pred.Event == incomingEvent);

                        // Fixed events are left out; any other event gets save data now, because
                        // later steps index additionalEventDefData by its ID.
                        if (!allFixedEventDefinitions.Contains(incomingEvent) && !additionalEventDefData.ContainsKey(incomingEvent.ID))
                        {
                            Debug.LogWarning("Event " + incomingEvent.name + " not in the additionalEventDefData! Is it loaded by this expansion? We add it now.");
                            additionalEventDefData.Add(incomingEvent.ID, new EventDefinition.SaveData());
                        }

                        incomingEventLogic = PrepareEvent(incomingEvent);

                        // First fallback: clear the prediction's event and choose again, which can
                        // give another event of the same strength.
                        if (incomingEventLogic == null && GConfig.I.FizzledEventsFallbackIntoRealEvents)
                        {
                            Debug.LogWarning("FIZZLING incoming event, replacing it with same strength event.");
                            eventPrediction.Event = null;
                            incomingEvent = ChooseNewEventForPrediction(eventPrediction);
                            incomingEventLogic = PrepareEvent(incomingEvent);
                        }

                        // Second fallback: the named CSS_Fallback event for the scale (or the ANY
                        // one) when fizzled events fall back to real events, otherwise the stub;
                        // if that still cannot be prepared, the CSS_Fallback2 event. The arrived
                        // prediction's event is overwritten with the replacement.
                        if (incomingEventLogic == null)
                        {
                            Debug.LogWarning("FIZZLING incoming event, replacing it with fallback.");
                            if (GConfig.I.FizzledEventsFallbackIntoRealEvents == true)
                            {
                                incomingEvent = PrepareFallbackEvent1(incomingEvent);
                            }
                            else
                                incomingEvent = PrepareStubEvent(incomingEvent.GetMainClass(), incomingEvent.Nature);
                            incomingEventLogic = PrepareEvent(incomingEvent);
                            
                            if (GConfig.I.FizzledEventsFallbackIntoRealEvents && incomingEventLogic == null)
                            {
                                incomingEvent = PrepareFallbackEvent2(incomingEvent);
                                incomingEventLogic = PrepareEvent(incomingEvent);
                            }
                            
                            arrivedPrediction.Event = incomingEvent;
                        }

                        // The tags feed the PrevTagRequired checks of later choices;
                        // pastEventsList records the arrival even when no logic could be prepared.
                        saveData.pastTags.AddRange(incomingEvent.CurrentTags);
                        pastEventsList.Add(incomingEvent);
                        onEventIncoming.Trigger(incomingEvent);
                    }

                    if (SAVE_EVENTS_LOG)
                        file_string_daily_events += "\nEvent: " + (incomingEvent != null ? incomingEvent.name : "None");

                    if (DConfig.I.eventVerboseChoiceStatus)
                    {
                        Debug.LogError("===== COMPLETE EVENT REPORT ====" + CompleteChoiceStatus);
                    }

                    // Only a prepared logic lets StartEventExecutionCO run it.
                    _hasPreparedEvent = incomingEvent != null && incomingEventLogic != null;
                    if (_hasPreparedEvent)
                    {
                        eventPrediction.AssignLogic(incomingEventLogic);

                        if (HasSomeForcedDebugEvents() && forcedDebugEventsOnlyOnce)
                            forcedDebugEvents = null;

                        _anEventHasBeenSeen = true;
                        
                        // Statistics per event and per event trait.
                        Game.I.statisticsHandler.Increment(StatisticType.N_EVENTS_ARRIVED, incomingEvent.UNIQUE_ENTITY_ID);
                        if (incomingEvent.AllTraits.isSet)
                        {
                            for (int j = 0; j < incomingEvent.AllTraits.r.Count; j++)
                            {
                                ParameterizedTrait trait = incomingEvent.AllTraits.r[j];
                                Game.I.statisticsHandler.Increment(StatisticType.N_EVENTS_ARRIVED_BY_TAG, (trait.trait as EventTrait).UNIQUE_ENTITY_ID);
                            }
                        }
                        
                        // Only scales already present as keys are marked; others are ignored.
                        for (int j = 0; j < incomingEvent.scaleConditions.Count; j++)
                        {
                            var cond = incomingEvent.scaleConditions[j];
                            Debug.Assert(cond.scale != null, "Condition scale is null!");
                            if (_anEventTriggeredByScaleHasBeenSeen.ContainsKey(cond.scale.ID) &&
                                _anEventTriggeredByScaleHasBeenSeen[cond.scale.ID] == false)
                            {
                                _anEventTriggeredByScaleHasBeenSeen[cond.scale.ID] = true;
                            }
                        }

                        todayEvent = incomingEvent;
                        todayEvents.Add(incomingEvent);
                    }
                }
            }

            // Only this prediction is dequeued; any other triggering prediction stays in
            // nextPredictionsList.
            if (arrivedPrediction != null)
            {
                justPassedPrediction = arrivedPrediction;
                justPassedPredictions.Clear();
                justPassedPredictions.Add(arrivedPrediction);
                nextPredictionsList.Remove(arrivedPrediction);
                AddToActivePredictions(justPassedPrediction);
                DLog("Predictions " + (justPassedPredictions.Select(x => x.GetAvailableName()).ToJoinedString()) + " dequeued!");
            }
        }
    }
    
    /// <summary>
    /// Active predictions are those whose logic runs; StopEventLogicCO moves them on to the past
    /// list.
    /// </summary>
    void AddToActivePredictions(EventPrediction eventPrediction)
    {
        activePredictionsList.Add(eventPrediction);
        eventPrediction.saveData.active = true;
    }

    /// <summary>
    /// Prepares e and starts its execution without waiting; returns the logic, or null when
    /// preparation fails and nothing starts.
    /// </summary>
    public EventLogic ForceEventExecution(EventDefinition e, bool animated = true)
    {
        EventLogic inst = PrepareEvent(e);
        if (inst != null)
        {
            StartCoroutine(StartExecutionEventCO(inst, animated));
        }
        
        return inst;
    }

    /// <summary>
    /// Starts a weather event at once and shows it as an already-arrived, fulfilled destiny
    /// prediction whose arrival day is day. The Contains check keeps a single entry when the
    /// started coroutine has already added the logic to the active list.
    /// </summary>
    public void ForceWeatherEventWithPrediction(EventDefinition ev, int day)
    {
        EventLogic instantiatedLogic = ForceEventExecution(ev);
        currentWeatherEventLogic = instantiatedLogic;
        
        EventPrediction prediction = new EventPrediction(0, ev, PredictionType.Destiny);
        prediction.InitDestiny();
        prediction.DefineDestiny();
        AddToActivePredictions(prediction);
        IUIPrediction uiPrediction = Game.I.uiPredictionList.ForceInsertNewEventPrediction(prediction);
        prediction.SetFulfilled();
        prediction.dayOfArrival = day;
        prediction.AssignLogic(instantiatedLogic);

        if (!currentActiveEventLogics.Contains(instantiatedLogic))
            currentActiveEventLogics.Add(instantiatedLogic);
        
        if (uiPrediction != null)
            uiPrediction.ForceHasRevealed();
    }
    
    /// <summary>
    /// A season started this way has no prediction and no UI entry.
    /// </summary>
    public void ForceSeasonEventWIthoutPrediction(EventDefinition ev, int day)
    {
        EventLogic instantiatedLogic = ForceEventExecution(ev, false);
        currentSeasonEventLogic = instantiatedLogic;
        
        if (!currentActiveEventLogics.Contains(instantiatedLogic))
            currentActiveEventLogics.Add(instantiatedLogic);
    }
    
    public void ForceSeasonEventWithPrediction(EventDefinition ev, int day)
    {
        EventLogic instantiatedLogic = ForceEventExecution(ev, false);
        currentSeasonEventLogic = instantiatedLogic;
        
        EventPrediction prediction = new EventPrediction(0, ev, PredictionType.Destiny);
        prediction.InitDestiny();
        prediction.DefineDestiny();
        AddToActivePredictions(prediction);
        IUIPrediction uiPrediction = Game.I.uiPredictionList.ForceInsertNewEventPrediction(prediction);
        prediction.SetFulfilled();
        prediction.dayOfArrival = day;
        prediction.AssignLogic(instantiatedLogic);

        if (!currentActiveEventLogics.Contains(instantiatedLogic))
            currentActiveEventLogics.Add(instantiatedLogic);
        
        if (uiPrediction != null)
            uiPrediction.ForceHasRevealed();
    }

    /// <summary>
    /// Awaited version: the logic, even when null, is assigned to pred before execution.
    /// </summary>
    public IEnumerator ForceEventExecutionCO(EventDefinition e, bool animated = true, EventPrediction pred = null)
    {
        EventLogic inst = PrepareEvent(e);
        if (pred != null)
            pred.AssignLogic(inst);
        
        if (inst != null)
        {
            yield return StartExecutionEventCO(inst, animated);
        }
    }

    /// <summary>
    /// Three gates, each logged through LogTestingError on failure: the definition and logic
    /// constraints (CheckConstraints), a new instance of the logic prefab, and that instance's
    /// PrepareAndCheckExecution. Only a logic passing all three gets its animation prepared and is
    /// returned.
    /// </summary>
    public EventLogic PrepareEvent(EventDefinition e)
    {
        string errStr = "";
        if (!CheckConstraints(e, ref errStr))
        {
            LogTestingError(e, "Constraints invalid:\n " + errStr);
            return null;
        }

        EventLogic instantiatedLogic = InstantiateEventLogicForDefinition(e);
        if (instantiatedLogic == null)
        {
            LogTestingError(e, "NO EVENT LOGIC");
            return null;
        }

        if (instantiatedLogic.PrepareAndCheckExecution(out errStr, false))
        {
            instantiatedLogic.PrepareAnimation();
            DLog("Prepared event: " + e.name);
            return instantiatedLogic;
        }
        else
        {
            LogTestingError(e, "Cannot prepare execution:\n " + errStr);
            return null;
        }
    }
    
    /// <summary>
    /// Creates a zero-turn prediction for eDef. With addPredictionToo it is defined and inserted,
    /// which at zero turns makes it active right away. With animation, the logic starts directly
    /// through StartEventLogicCO, without the bookkeeping in StartExecutionEventCO; without it,
    /// ForceEventExecutionCO runs it unanimated.
    /// </summary>
    public IEnumerator AddAndForceEventCO(EventDefinition eDef, bool addPredictionToo, bool withAnim = true, PredictionType predType = PredictionType.Risk)
    {
        EventPrediction prediction = new EventPrediction(0, eDef, predType);
        if (addPredictionToo)
        {
            prediction.InitDestiny();
            prediction.DefineDestiny();
            Game.I.eventController.ForceInsertNewEventPrediction(prediction, true);
        }

        if (withAnim)
        {
            EventLogic inst = PrepareEvent(eDef);
            if (inst != null)
            {
                prediction.AssignLogic(inst);

                if (withAnim)
                    yield return StartEventLogicCO(inst);
            }
        }
        else
        {
            yield return ForceEventExecutionCO(eDef, false, prediction);
        }
    }

    /// <summary>
    /// Starts the prepared arrival, if there is one, and logs the past and active events around it.
    /// </summary>
    public IEnumerator StartEventExecutionCO()
    {
        PrintPastPredictions();

        if (HasPreparedEvent())
        {
            yield return StartExecutionEventCO(incomingEventLogic, true);
        }

        PrintActiveEvents();
    }

    /// <summary>
    /// Starts a logic together with its game-side bookkeeping. It links the logic to the
    /// just-passed prediction, resets the action total, calls SetCold, SetEncountered and sets
    /// arrivedOnce, and stops any running weather or season it replaces. Then it hides the
    /// prediction UI, runs the appearance, records the classes and severity seen, and posts the
    /// witness message.
    /// </summary>
    public IEnumerator StartExecutionEventCO(EventLogic el, bool performAnimation = true)
    {
        if (justPassedPrediction != null)
        {
            justPassedPrediction.AssignLogic(el);
        }

        if (el == null)
        {
            Debug.LogError("Trying to perform the execution of a NULL event logic. Skip this.");
            yield break;
        }
        
        EventEffect.TotActionValue = 0;

        DLog("Executing event " + el.name);
        EventDefinition ev = el.GetEventDefinition();
        // The save-data entry is created when missing, so fixed and late-loaded events also get
        // one.
        if (!additionalEventDefData.ContainsKey(ev.ID))
            additionalEventDefData.Add(ev.ID, new EventDefinition.SaveData());
        // This entry supplies the hotness and HasArrivedOnce values that ChooseNewEvents reads for
        // cooldowns, unique events and weight cuts.
        additionalEventDefData[ev.ID].SetCold();
        ev.SetEncountered();
        additionalEventDefData[ev.ID].arrivedOnce = 1;

        if (DConfig.I.testForcedEventException)
            throw new Exception("TEST EVENT EXCEPTION");

        if (ev.IsMinor)
        {
            currentMinorEventLogic = el;
        }

        // Only one weather runs at a time: the old one is stopped, a second passes, and then the
        // new one takes the slot. Seasons work the same way below.
        if (ev.IsWeather())
        {
            if (currentWeatherEventLogic != null)
            {
                yield return StopEventLogicCO(currentWeatherEventLogic); // make the current weather leave
                yield return new WaitForSeconds(1);
            }

            currentWeatherEventLogic = el;
        }

        if (ev.IsSeason())
        {
            if (currentSeasonEventLogic != null)
            {
                yield return StopEventLogicCO(currentSeasonEventLogic); // make the current season leave
                yield return new WaitForSeconds(1f);
            }

            currentSeasonEventLogic = el;
        }

        // Hide the current prediction queue GUI
        Game.I.uiPredictionList.SetPhaseHidden(false, true, false);

        // SHOW THE EVENT present
        yield return StartEventLogicCO(el, performAnimation);

        // Set only after the appearance has finished, so StopLastEventAppearanceAnimationCO acts
        // on this logic from then on.
        latestArrivedEventLogic = el;
        incomingEventLogic = null;

        // Save that each class has been seen
        for (int i = 0; i < ev.classes.Count; i++)
        {
            EventClass eClass = ev.classes[i];
            SetEventOfClassSeen(eClass);
        }
                        
        SetEventOfSeveritySeen(ev.Severity);

        if (Game.I.isPerformingFirstPlacement == false && latestArrivedEventLogic.eventDefinition.isInternal == false)
        {
            ShortMessageGUI.AddMessage(LocalizationEngine.GetText("msg_event_witness", latestArrivedEventLogic.eventDefinition.GetPrettyName(true)), 
                latestArrivedEventLogic.eventDefinition, null, true);
        }

        MonoSingleton<BalanceHelper>.I.PrintArrivedEventBalance(el, incomingPrediction);
    }

    /// <summary>
    /// The logic joins the active list before its appearance animation, so it counts as running
    /// during that animation. With DConfig.eventExecutionChecks, a logic whose mini animations
    /// include no execution, or only executions, is logged.
    /// </summary>
    public IEnumerator StartEventLogicCO(EventLogic el, bool performAnimation = true)
    {
        bool instantAppearance = !performAnimation;

        currentActiveEventLogics.Add(el);
        
        yield return el.StartAppearanceAnimationCO(instantAppearance);

        if (DConfig.I.eventExecutionChecks)
        {
            if (el.GetComponentsInChildren<AbstractMiniAnimation>().Any(x => x.IsExecution) == false)
            {
                executionIssues += $"{el.GetEventDefinition()}NO EXECUTION FOUND\n";
                LogTestingError(el.GetEventDefinition(), "NO EXECUTION FOUND");
            }
            else if (el.GetComponentsInChildren<AbstractMiniAnimation>().All(x => x.IsExecution))
            {
                executionIssues += $"{el.GetEventDefinition()}Execution Only\n";
                LogTestingError(el.GetEventDefinition(), "Execution Only");
            }
        }

        DLog("Started: " + el.name);

        instantAppearance = false;
    }

    /// <summary>
    /// Stops a running logic in a fixed order: ending animation for continuous logics, prediction
    /// moved from active to past, continuous UI ending, execution end, wait for the floating
    /// pop-ups, removal from the active list, clearing of any minor, weather or season slot with
    /// its UI, and final destroy. A logic that is not in the active list is logged and left alone.
    /// </summary>
    IEnumerator StopEventLogicCO(EventLogic el)
    {
        if (currentActiveEventLogics.IndexOf(el) < 0)
        {
            Debug.LogError("Trying to stop an event that is not active! " + el.name);
            yield break;
        }

        if (el.Continuous)
            yield return el.EndAnimationCO();

        var p = el.Prediction;
        if (activePredictionsList.Contains(p))
        {
            activePredictionsList.Remove(p);
            p.saveData.active = false;
            pastPredictionsList.Add(p);   
        }
        
        if (el.Continuous)
        {
            yield return Game.I.uiPredictionList.ContinuousEndingCO(el);
        }
        
        yield return el.EndExecutionCO();
        
        // wait for all Floating messages
        yield return Game.I.floatingManager.floatController.WaitForAllPopUpsToArriveCO();
        
        currentActiveEventLogics.Remove(el);
        
        if (el == currentMinorEventLogic)
        {
            currentMinorEventLogic = null;
            Game.I.uiPredictionList.RemoveActiveMinor();
        }

        if (el == currentWeatherEventLogic)
        {
            currentWeatherEventLogic = null;
            Game.I.uiPredictionList.RemoveActiveWeather();
        }

        if (el == currentSeasonEventLogic)
        {
            currentSeasonEventLogic = null;
            Game.I.uiPredictionList.RemoveActiveSeason();
        }

        el.FinalDestroy();

        DLog("Stopped: " + el.name);
    }

    /// <summary>
    /// Ends the latest logic's appearance animation, and its animation too when it is not
    /// continuous, then commits the scale changes that were deferred until now.
    /// </summary>
    public IEnumerator StopLastEventAppearanceAnimationCO()
    {
        if(latestArrivedEventLogic != null)
        {
            latestArrivedEventLogic.EndAppearanceAnimation();
            if(!latestArrivedEventLogic.Continuous)
                yield return latestArrivedEventLogic.EndAnimationCO();
        }
        
        scalesHandler.CommitLaterModifications();
    }

    public IEnumerator AnimateContinuousEventsCO()
    {
        // UNWIND, because some events may be setting it to zero
        List<EventLogic> tmpCurrentActiveEventLogics = new List<EventLogic>(currentActiveEventLogics);
        // Each continuous logic that passes both its continuous check and a fresh preparation
        // plays its per-turn animation, one after another.
        for (int iLogic = 0; iLogic < tmpCurrentActiveEventLogics.Count; iLogic++)
        {
            EventLogic el = tmpCurrentActiveEventLogics[iLogic];
            if (el.Continuous)
            {
                if (el.CheckContinuousExecution() && el.PrepareAndCheckExecution(out string errStr, true))
                    yield return el.ContinuousEachTurnAnimationCO();
            }
        }
    }

    // Used to load the events from the save file
    public EventLogic LoadActiveEventFromData(EventDefinition eventDef, EventPrediction pred)
    {
        // Restores a running event from a save: a new instance, the remaining turns from the
        // prediction, the stored choice path for choice events, and continuous animations started
        // without waiting. It joins the active list directly, without StartEventLogicCO.
        EventLogic instantiatedEvent = InstantiateEventLogicForDefinition(eventDef);
        if (instantiatedEvent == null)
        {
            Debug.LogError("Could not load event logic for " + eventDef);
            return null;
        }

        instantiatedEvent.ForceRemainingTurns(pred.saveData.remainingTurns);
        if (instantiatedEvent.eventDefinition.IsChoice() && !string.IsNullOrEmpty(pred.saveData.choicePath))
        {
            instantiatedEvent.GetComponentInChildren<PoseChoiceEventEffect>().ForceChoice(pred.saveData.choicePath);
        }

        if (instantiatedEvent.Continuous)
        {
            StartCoroutine(instantiatedEvent.LoadEventAnimationsCO());
        }

        currentActiveEventLogics.Add(instantiatedEvent);
        DLog("EventController: Loaded active event logic " + instantiatedEvent.name);
        return instantiatedEvent;
    }

    /// <summary>
    /// Searches the regular definitions, then the fixed ones; asserts and returns null when no
    /// definition has the name.
    /// </summary>
    public EventDefinition FindEventByName(string name)
    {
        for (int i = 0; i < allEventDefinitions.Count; i++)
        {
            EventDefinition ed = allEventDefinitions[i];
            if (ed.name == name)
                return ed;
        }
        for (int i = 0; i < allFixedEventDefinitions.Count; i++)
        {
            EventDefinition ed = allFixedEventDefinitions[i];
            if (ed.name == name)
                return ed;
        }
        Debug.Assert(false, "Cannot find an Event named " + name);
        return null;
    }

    /// <summary>
    /// Loads every GameObject under Resources/EventLogics.
    /// </summary>
    public static GameObject[] LoadAllEventLogicPrefabs()
    {
        return Resources.LoadAll<GameObject>("EventLogics/");
    }

    /// <summary>
    /// The prefab comes from the definition itself, not from Resources.
    /// </summary>
    public static EventLogic LoadEventLogicPrefab(EventDefinition e)
    {
        return e.EventLogicPrefab;
    }

    public EventLogic InstantiateEventLogicByName(string name)
    {
        return InstantiateEventLogicForDefinition(FindEventByName(name));
    }

    /// <summary>
    /// Does not instantiate: it calls BuildEventLogic on the prefab's own component, so the shared
    /// prefab is configured for e. CheckConstraints and the lazy execution check in ChooseNewEvents
    /// use it this way.
    /// </summary>
    EventLogic CreateEventLogicPrefab(EventDefinition e)
    {
        EventLogic createdLogic = null;

        EventLogic prefab = LoadEventLogicPrefab(e);
        if (prefab == null)
        {
            Debug.LogError("Could not find logic of event " + e.name);
        }
        else
        {
            createdLogic = prefab.GetComponent<EventLogic>();
            createdLogic.BuildEventLogic(e);
        }

        return createdLogic;
    }

    /// <summary>
    /// Clones the prefab and parents it under this controller, so the GetComponentsInChildren calls
    /// in the clear methods find it. It then builds it for e and names it after the event and the
    /// day; a logic created on day 12 gets the suffix _Day12.
    /// </summary>
    public EventLogic InstantiateEventLogicForDefinition(EventDefinition e)
    {
        EventLogic createdLogic = null;

        EventLogic prefab = LoadEventLogicPrefab(e);
        if (prefab == null)
        {
            Debug.LogWarning("SHOULD NEVER NOT FIND THE LOGIC! could not find logic of event " + e.name);
        }
        else
        {
            createdLogic = Instantiate(prefab);
        }


        if (createdLogic == null)
        {
            Debug.LogError("No logic for event " + e.name);
            return null;
        }

        createdLogic.transform.parent = transform;

        createdLogic.BuildEventLogic(e);

        // We rename it to always identify the day on which it was instantiated
        createdLogic.name = string.Format("{0}_Day{1}", e.name, Game.CurrentDay);

        return createdLogic;
    }

    /// <summary>
    /// Overrides the next choice whatever is asked for; see forcedNextEvent.
    /// </summary>
    public void ForceAsNextEvent(EventDefinition _ev)
    {
        forcedNextEvent = _ev;
    }

    /// <summary>
    /// Only one forced prediction can wait; a second call is logged and ignored. The prediction is
    /// a defined destiny arriving after PredictionTurns.
    /// </summary>
    public void ForceAsNextPrediction(EventDefinition _ev, bool destiny = false)
    {
        if (forcedNextPrediction != null)
        {
            Debug.LogWarning("We already have a forced prediction!");
            return;
        }

        forcedNextPrediction = new EventPrediction(GConfig.PredictionTurns, _ev, PredictionType.Destiny);
        forcedNextPrediction.InitDestiny();
        forcedNextPrediction.DefineDestiny();
    }

    public void ForceEventFulfilling()
    {
        justPassedPrediction.SetFulfilled();
    }

    /// <summary>
    /// A prediction with zero turns left goes straight to the active list and is shown as passed
    /// today; otherwise it is queued, optionally replacing others on its turn, and inserted in the
    /// UI.
    /// </summary>
    public void ForceInsertNewEventPrediction(EventPrediction prediction, bool overrideExisting = false)
    {
        if (prediction.turnsBeforeArrival == 0)
        {
            AddToActivePredictions(prediction);
            Game.I.uiPredictionList.InsertPassedPrediction(prediction, Game.CurrentDay);
            return;
        }
        
        AddToPredictionQueue(prediction, false, overrideExisting);
        Game.I.uiPredictionList.ForceInsertNewEventPrediction(prediction);
    }

    EventDefinition ChooseNewEventForPrediction(EventPrediction eventPrediction)
    {
        if (FIZZLE_AT_ZERO_THREAT && eventPrediction.nature == EventNature.Risk && scalesHandler.GetRawAndCounterProductiveValue(eventPrediction.ScaleDef) == 0 &&
            eventPrediction.saveData.StrengthMod == 0)
        {
            Debug.LogError("FIZZLING risk with scale at zero");
            EventDefinition stub = PrepareStubEvent(eventPrediction.eventClass, eventPrediction.nature);
            eventPrediction.Event = stub;
            return stub;
        }
        
        if (eventPrediction.PredictedAlsoTheEvent())
        {
            if (GConfig.I.NextEventsChosenOnlyAtArrival)
            {
                // If the event is now determined, let's check again as it may have changed (because of the treat)
                if (eventPrediction.ChainedFromPrediction != null)
                {
                    var prevPred = eventPrediction.ChainedFromPrediction;
                    float w = 0;
                    string er = "";
                    if (!CheckScaleConditionsWeight(eventPrediction, eventPrediction.Event, eventPrediction.saveData.StrengthMod, ref w, ref er))
                    {
                        eventPrediction.Event = ChooseNextEvent(prevPred, prevPred.Event, prevPred.saveData.choicePath, null,
                            eventPrediction.saveData.ChainDepth);
                    }
                }
            }
            
            return eventPrediction.Event;
        }

        EventDefinition ev = null;
        if (eventPrediction.ChainedFromPrediction != null)
        {
            var prevPred = eventPrediction.ChainedFromPrediction;
            ev = ChooseNextEvent(prevPred, prevPred.Event, prevPred.saveData.choicePath, null, eventPrediction.saveData.ChainDepth);
        }
        else
            ev = ChooseNewEventsForPrediction(eventPrediction, 1)[0];
        eventPrediction.Event = ev;
        return ev;
    }
    
    private List<EventDefinition> ChooseNewEventsForPrediction(EventPrediction eventPrediction, int nEvents)
    {
        List<EventDefinition> evs = new List<EventDefinition>();

        if (Config.TEST_ALL_EVENTS)
        {
            EventDefinition ed = allEventDefinitions[allEventsTestIndex];
            allEventsTestIndex++;
            evs.Add(ed);
            return evs;
        }

        // We must remember if it has been already chosen for this prediction
        if (eventPrediction.PredictedAlsoTheEvent())
        {
            evs.Add(eventPrediction.Event);
            return evs;
        }

        bool searchForNonFlow = (GConfig.I.FallbackFlowsToWeathersOrRisks && eventPrediction.nature == EventNature.ScaleFlow);
        EventClass eClassToUse = eventPrediction.eventClass;
        if (eClassToUse.isAny && eventPrediction.nature != EventNature.Minor)
        {
            eClassToUse = eventPrediction.ScaleDef.eventClass;
            Debug.Log("Adding this ANY event underneath " + eClassToUse.name);
        }
        evs = ChooseNewEvents(eClassToUse, eventPrediction.nature, nEvents: nEvents, mustFindIt: searchForNonFlow == false,
            bonusThreat: eventPrediction.saveData.StrengthMod, chainDepth: eventPrediction.saveData.ChainDepth,
            predictionType: eventPrediction.PredictionType);
        
        // We accept fake event defs as good outcome
        if ((searchForNonFlow && evs.IsEmpty()) || evs.All(x => x != null && x.isFake))
        {
            // If no flow-events were found, we search next for Weathers, then for any Risk
            if (IsInWeatherCooldown() == false)
            {
                DLog("Fallback to Weather");
                // if no flow events found, we try to browse from weather events
                evs = ChooseNewEvents(eventPrediction.eventClass, EventNature.Weather, mustFindIt: true, nEvents: nEvents, predictionType: eventPrediction.PredictionType);
            }

            if (evs.IsEmpty() || evs.All(x => x.isFake))
            {
                DLog("Fallback to Risk");
                // Ultimately, find any risk
                evs = ChooseNewEvents(eventPrediction.eventClass, EventNature.Risk, mustFindIt: true, nEvents: nEvents, predictionType: eventPrediction.PredictionType);
            }
        }

        return evs;
    }

    private bool TestLuckySubstitution()
    {
        if (useForcedEventLucky) return true;
        
        if (!GConfig.I.LuckyEventChanceEnabled)
            return false;

        return luckyPseudoRandomizer.Roll();
    }
    
    private int RollThreatDelta()
    {
        if (!GConfig.I.randomizeThreatDelta)
            return 0;

        int ret = 0;
        float rnd = CRandom.I.Float();
        if (rnd <= 0.5f)
            ret = 0;
        else if (rnd <= 0.8f)
            ret = -1;
        else
            ret = -2;

        return ret;
    }

    public bool CanChooseNext(EventDefinition eDef, bool ignoreConstraints)
    {
        lastPapableEvents.Clear();
        ChooseNewEvents(eDef.GetMainClass(), eDef.Nature,
            ignoreConstraints: ignoreConstraints, ignoreDelta: false, ignoreExcluded: false,
            previousEvent: null, mustFindIt: true, nEvents: 1,
            chosenChoicePath: "", eventsToAvoid: null, chainDepth: 0);
        return lastPapableEvents.Contains(eDef);
    }

    public EventDefinition ChooseNextEvent(EventPrediction previousPrediction, EventDefinition previousEvent, string chosenChoicePath, List<EventDefinition> eventsToAvoid, int previousDepth)
    {
        EventClass eClass = previousEvent.GetMainClass();
        if (eClass.isTemperature)
        {
            eClass = Game.I.yearController.IsHotSeasonAt(previousPrediction.PredictedArrivalTurn) ? HeatClass : ColdClass;
        }

        if (TestLuckySubstitution())
        {
            Debug.Log("We triggered a LUCKY substitution!");
            EventDefinition luckyEventDef = ChooseNewEvents(previousEvent.GetMainClass(), EventNature.Lucky, mustFindIt: false, previousEvent: previousEvent,
                chosenChoicePath: chosenChoicePath, eventsToAvoid: eventsToAvoid)[0];
            if (luckyEventDef.isFake == false)
                return luckyEventDef;
        }

        if (previousEvent.WillFateChain || previousEvent.IsWeather())
        {
            RaiseScaleGameElementEventEffect[] raiseEffects = previousEvent.EventLogicPrefab.GetComponents<RaiseScaleGameElementEventEffect>();
            if (raiseEffects.HasElements())
            {
                eClass = raiseEffects[0].scaleChanges[0].scale.eventClass;
            }
            else
            {
                RaiseScaleVoidEventEffect[] raiseVoid = previousEvent.EventLogicPrefab.GetComponents<RaiseScaleVoidEventEffect>();
                if (raiseVoid.HasElements())
                {
                    eClass = raiseVoid[0].scaleChanges[0].scale.eventClass;
                }
            }
        }

        int nextDepth = previousDepth + 1;
        if (previousEvent.Nature == EventNature.Season)
        {
            nextDepth = 0;
        }
        return ChooseNewEvents(eClass, ALWAYS_FATED_ONLY ? EventNature.Fated : EventNature.Next, previousEvent: previousEvent, mustFindIt: false,
            chosenChoicePath: chosenChoicePath, eventsToAvoid: eventsToAvoid, chainDepth: nextDepth)[0];
    }

    public List<EventDefinition> ChooseNewEvents(EventClass chosenClass, EventNature nature,
        bool ignoreConstraints = false, bool ignoreDelta = false, bool ignoreExcluded = false,
        EventDefinition previousEvent = null, bool mustFindIt = true, int nEvents = 1, string chosenChoicePath = "", List<EventDefinition> eventsToAvoid = null,
        int bonusThreat = 0, int chainDepth = 0, PredictionType predictionType = PredictionType.Risk, bool forcedFated = false,
        EventPrediction customPred = null)
    {
        #region TEST OVERRIDES
        
        if (TConfig.I.forceAlwaysTestEvent)
            return new List<EventDefinition>(1) {TConfig.I.testEvent};
        if (!Game.I.tutorialController.IsSectionCompleted(TutorialController.TutorialSection.Protection))
            return new List<EventDefinition>(1) {Game.I.GameCutscenesHandler.BootstrapEventDef};

        if (GConfig.I.demoEnabled)
        {
            if (predictionType == PredictionType.Boss)
            {
                if (nature == EventNature.Lucky)
                {
                    if (GConfig.I.DemoGoodBossEvent != null)
                        return new List<EventDefinition>(1) {GConfig.I.DemoGoodBossEvent};
                }
                else
                {
                    if (GConfig.I.DemoBadBossEventManyPips != null)
                    {
                        if (Game.I.pipsHandler.NAliveAdultPips >= 6)
                            return new List<EventDefinition>(1) {GConfig.I.DemoBadBossEventManyPips};
                        else
                            return new List<EventDefinition>(1) {GConfig.I.DemoBadBossEventFewPips};
                    }
                }
            }
        }
        
        if (nature == EventNature.Season)
        {
            // ignore all, returns just what this season needs
            return new List<EventDefinition>(1) {Game.I.yearController.ChooseNextSeasonEvent()};
        }

        if (EventChoiceFilters.ignoreConstraints)
            ignoreConstraints = true;
        #endregion

        bool fateChainOnly = previousEvent == null || previousEvent.WillFateChain || forcedFated || ALWAYS_FATED_ONLY;
        bool nextChainOnly = !fateChainOnly;
        bool boss = bonusThreat > 0 || predictionType == PredictionType.Boss;
        if (TConfig.I.forcedBossChoice)
        {
            boss = true;
            predictionType = PredictionType.Boss;
            bonusThreat = 2;
        }

        #region Forced Choice for boss
        if (boss)
        {
            foreach (var traitFast in Game.I.elderDefinitionHandler.GetTraitsFast<ForcedBossEventElderTrait>())
            {
                SeasonPeriod period = MonoSingleton<YearController>.I.SeasonSequence.PeriodAt(Game.CurrentDay);
                int forcedThreat = Array.IndexOf(MonoSingleton<YearController>.I.SeasonSequence.Periods, period);
                Debug.Log($"Converting BOSS event to PAGE: {forcedThreat}");
                return ((ForcedBossEventElderTrait)traitFast).Events.Where(x => x.MainCondition.minValue == forcedThreat).ToList();
            }
        }
        #endregion

        statusDict.Clear();
        fallbackEvents.Clear();

        // We take all traits from elements that can attract or repel events - so buildings/creatures on the scene
        List<ParameterizedTrait> chanceAffectingTraits = RetrieveChanceAffectingTraits();

        if (ignoreDelta)
        {
            latestRolledThreatDelta = 0;
        }
        else
        {
            latestRolledThreatDelta = RollThreatDelta();
        }
        
        string s = $"[Depth {chainDepth}]";
        if (nextChainOnly)
        {
            DLog($"Choosing NEXT event following {previousEvent.name} {s} Nature {nature} Prediction {predictionType}");

        }
        else
        {
            DLog(
                $"Choosing for FATE {nEvents} new events of class {chosenClass.name} {s} Nature {nature} Prediction {predictionType}");
        }

        List<EventDefinition> stuffToReturn = new List<EventDefinition>();
        
        // Slightly dirty way, but allows to force dynamically the next event
        if (forcedNextEvent != null)
        {
            DLog($"EventController: We use the forced next event: {forcedNextEvent}");
            EventDefinition forcedEvent = forcedNextEvent;
            forcedNextEvent = null;
            stuffToReturn.Add(forcedEvent);
            return stuffToReturn;
        }

        if (nature != EventNature.Minor)
        {
            if (PConfig.I.EventsRandom.Get() || TConfig.I.eventsUniformlyRandom)
            {
                int quickRnd = cRandom.Int(0, allEventDefinitions.Count);
                EventDefinition quickRndEvent = allEventDefinitions[quickRnd];
                DLog($"We use an uniform random event: {quickRndEvent}");
                stuffToReturn.Add(quickRndEvent);
                return stuffToReturn;
            }
        }

        // Debug
        bool verbose = DConfig.I.eventVerboseWeights;
        bool logCSV = false;
        bool verboseStatus = DConfig.I.eventVerboseChoiceStatus;
        bool printDebugStrengthInfo = true;

        string debugString = "";
        
        List<EventDefinition> currentValidEvents = null;
        
        List<string> availablePrevTags = new List<string>();
        if (fateChainOnly == false)
        {
            availablePrevTags = previousEvent.CurrentTags.ToList();
            availablePrevTags.Add("always");
            if (fateChainOnly)
                availablePrevTags.Add("fallback");  // not used any more, but may be used in the future
        }

        if (nextChainOnly)
        {
            // Get possible prev tags
            
            currentValidEvents = allEventDefinitions.LWhere(ev => 
                previousEvent.nextEvents.Contains(ev) ||
                (ev.PrevTags.HasElements() && ev.PrevTags.Any(t => availablePrevTags.Contains(t))));
            if (chosenClass.NotNull())
                currentValidEvents.RemoveAll(ev => ev.GetMainClass() != chosenClass && ev.GetSecondaryClass() != chosenClass &&
                                                   ev.GetMainClass().isAny == false);
            if (chosenClass.NotNull() && chosenClass.isTemperature)
            {
                if (chosenClass == HeatClass)
                    currentValidEvents.RemoveAll(x => x.HasMainClass(ColdClass));
                else
                    currentValidEvents.RemoveAll(x => x.HasMainClass(HeatClass));
            }
            
            if (DConfig.I.eventChainVerbose)
                Debug.Log("[Nexts] COULD SELECT: \n" + currentValidEvents.ToJoinedString("", "", "\n"));
        }
        else if(chosenClass.NotNull())
        {
            currentValidEvents = allEventDefinitions.LWhere(ev =>
            {
                if (ev.GetMainClass().isAny)
                    return true;
                
                if (nature == EventNature.Minor && ev.Nature == EventNature.Minor)
                    return UseForcedThreatAndDanger || Game.I.scalesHandler.GetBalance(ev.GetMainClass().scale).saveData.Enabled;

                if (ev.HasMainClass(chosenClass))
                    return true;

                return false;
            });
        }
        else
        {
            Debug.LogError("No event class selected!");
            return null;
        }

        // Remove Fakes
        currentValidEvents.RemoveAll(ev => ev.isFake);
        
        // Print status
        if (verboseStatus)
        {
            for (int i = 0; i < currentValidEvents.Count; i++)
            {
                EventDefinition ev = currentValidEvents[i];
                statusDict.Add(ev, ev.name.PadLeft(40));
                ev.weight = 0;
            }
        }

        #region TEST OVERRIDES
        if (DConfig.I.testNoEventAvailable)
        {
            Debug.LogError("TEST forced no event available");
            AbortChooseEvent(chosenClass, nature, null, mustFindIt);
            stuffToReturn.Add(stubEvent);
            return stuffToReturn;
        }
        #endregion

        bool isFateValidPrediction = fateChainOnly || nextPredictionsList.All(x => x.nature != EventNature.Weather) && previousEvent.Nature != EventNature.Weather;

        #region exclude prediction types
        if (predictionType == PredictionType.ApocalypticMini)
        {
            isFateValidPrediction = false;
        }
        #endregion

        List<EventDefinition> validEvents = new List<EventDefinition>();
        List<EventDefinition> recupableEvents = new List<EventDefinition>();

        for (int i = 0; i < currentValidEvents.Count; i++)
        {
            EventDefinition ev = currentValidEvents[i];
            
            ev.NConsidered++;
            
            if (nature == EventNature.Lucky && ev.Nature != nature)
            {
                if (verboseStatus)
                    statusDict[ev] += " [NOT LUCKY]";
                if (logCSV)
                    statusDict.Remove(ev);
                continue;
            }

            bool ignoreChecksBecauseTooLowStrengthForGood = false;
            if (nature == EventNature.Minor)
            {
                if (GConfig.I.AllowMinorBadEventsBasedOnStrength && ev.Nature != nature)
                {
                    if (ev.Severity == EventSeverity.good)
                    {
                        if (verboseStatus)
                            statusDict[ev] += $" [GOOD NOT MINOR]";
                        if (logCSV)
                            statusDict.Remove(ev);
                        continue;
                    }
                    else
                    {
                        int evMinStrength = ev.MinStrength;
                        int strengthThresh = scalesHandler.StrengthMeasuredFromDangerOrThreat(incomingPrediction.ScaleDef, incomingPrediction, false);
                        int strengthDelta = 2;
                        int strengthFromWhichMinorsAreSelectable = 2;
                        bool minorAllowed = ev.Nature == EventNature.Risk && ev.CanBeMinor;
                        bool isWeakEnough = evMinStrength <= strengthFromWhichMinorsAreSelectable;
                        bool haveStrongEnough = evMinStrength <= strengthThresh - strengthDelta;
                        bool strengthAllowed = minorAllowed && isWeakEnough && haveStrongEnough;
                        
                        if (ev.Duration == EventDuration.Flow)
                            strengthAllowed = false; // no weird fiery waves

                        ignoreChecksBecauseTooLowStrengthForGood = strengthAllowed;

                        if (!strengthAllowed)
                        {
                            if (verboseStatus)
                            {
                                if (!minorAllowed)
                                    statusDict[ev] += $" [RISK NOT MINOR, CANNOT BE]";
                                else if (!isWeakEnough)
                                    statusDict[ev] += $" [RISK-MINOR, BUT TOO HIGH STRENGTH {evMinStrength}]";
                                else if (!haveStrongEnough)
                                    statusDict[ev] += $" [RISK-MINOR, BUT CURRENT STRENGTH TOO HIGH {strengthThresh} (max {strengthThresh - strengthDelta})]";
                            }
                            if (logCSV)
                            {
                                statusDict.Remove(ev);
                            }
                            continue;
                        }
                    }
                }
                else
                {
                    if (ev.Nature != nature)
                    {
                        if (verboseStatus)
                            statusDict[ev] += " [NOT MINOR]";
                        if (logCSV)
                            statusDict.Remove(ev);
                        continue;
                    }
                }
            }

            if (nextChainOnly && nature == EventNature.Risk && ev.Nature == EventNature.Lucky)
            {
                if (verboseStatus)
                    statusDict[ev] += " [LUCKY, WE WANT RISK]";
                if (logCSV)
                    statusDict.Remove(ev);
                continue;
            }

            if (nextChainOnly && nature == EventNature.Risk && ev.Nature == EventNature.Minor)
            {
                if (verboseStatus)
                    statusDict[ev] += " [MINOR, WE WANT RISK]";
                if (logCSV)
                    statusDict.Remove(ev);
                continue;
            }
            
            if (fateChainOnly)
            {
                if (!GConfig.I.AllowMinorBadEventsBasedOnStrength || nature != EventNature.Minor)
                {
                    if (nature == EventNature.ToBe)
                    {
                        if (ev.Nature == EventNature.ScaleFlow)
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [SCALE_FLOW, NOT AS TO_BE]";
                            if (logCSV)
                                statusDict.Remove(ev);
                            continue;
                        }

                        if (ev.Nature == EventNature.Lucky)
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [LUCKY, NOT AS TO_BE]";
                            if (logCSV)
                                statusDict.Remove(ev);
                            continue;
                        }

                        if (ev.Nature == EventNature.Minor)
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [MINOR, NOT AS TO_BE]";
                            if (logCSV)
                                statusDict.Remove(ev);
                            continue;
                        }
                    }
                    else if (ev.Nature != nature)
                    {
                        if (verboseStatus)
                            statusDict[ev] += " [WRONG NATURE]";
                        if (logCSV)
                            statusDict.Remove(ev);
                        continue;
                    }
                }
            }
            
            if (nextChainOnly && ev.Nature == EventNature.ScaleFlow)
            {
                if (verboseStatus)
                    statusDict[ev] += " [NEXT? NOT FLOW]";
            }
            else if (!isFateValidPrediction && ev.Nature == EventNature.Weather)
            {
                if (verboseStatus)
                    statusDict[ev] += " [WEATHER ALREADY]";
            }
            else if (nature != EventNature.Apocalyptic && nature != EventNature.ApocalypticLucky && ev.IsApocalypse() && !EventChoiceFilters.ignoreApocalypse)
            {
                if (verboseStatus)
                    statusDict[ev] += " [APOCALYPSE]";
            }
            else if (nature == EventNature.Lucky && predictionType != PredictionType.Apocalyptic && ev.luckyApocalypse)
            {
                if (verboseStatus)
                    statusDict[ev] += " [IS APOC]";
            }
            else if (nature == EventNature.Lucky && predictionType == PredictionType.Apocalyptic && ev.luckyApocalypse == false)
            {
                if (verboseStatus)
                    statusDict[ev] += " [IS NOT APOC]";
            }
            else if (chosenChoicePath.Exists() && ev.chainChoicePath.Exists() && ev.chainChoicePath != chosenChoicePath)
            {
                if (verboseStatus)
                    statusDict[ev] += " [WRONG CHOICE PATH]";
            }
            else if (boss && !ev.CanBeBoss)
            {
                if (verboseStatus)
                    statusDict[ev] += " [NOT BOSS]";
            }
            else if (!boss && ev.BossExclusive)
            {
                if (verboseStatus)
                    statusDict[ev] += " [BOSS ONLY]";
            }
            else if (ev.IsWeather() && TEST_WEATHERS == false && IsInWeatherCooldown())
            {
                if (verboseStatus)
                    statusDict[ev] += " [WEATHER ON ALREADY]";
            }
            else
            {

                if (nature != EventNature.Minor && nature != EventNature.Lucky)
                {
                    if (fateChainOnly && ev.IsDirectChained && !EventChoiceFilters.ignoreDirectChain)
                    {
                        if (verboseStatus)
                            statusDict[ev] += " [DIRECT CANNOT BE FATED *WRONG!!!!*]";
                        continue;
                    }

                    if (fateChainOnly && !ev.FateSeeded && !EventChoiceFilters.ignoreDirectChain)
                    {
                        Debug.LogError("I GOT A FATED! SHOULD NEVER HAPPEN");
                        if (verboseStatus)
                            statusDict[ev] += " [THIS CANNOT BE FATED *WRONG!!!!*]";
                        continue;
                    }
                }

                if (GConfig.I.enableDailyUnlock)
                {
                    bool mechanicsUnlocked = true;
                    for (int iMech = 0; iMech < ev.Mechanics.Length; iMech++)
                    {
                        MechanicDefinition mech = ev.Mechanics[iMech];
                        bool hasUnlocked = MonoSingleton<MechanicsHandler>.I.HasUnlocked(mech);
                        if (!hasUnlocked)
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [" + mech.name.ToUpper() + "]";
                            mechanicsUnlocked = false;
                            break;
                        }
                    }

                    if (!mechanicsUnlocked) continue;
                }

                if (!additionalEventDefData.ContainsKey(ev.ID))
                    additionalEventDefData.Add(ev.ID, new EventDefinition.SaveData());
                
                if ((ev.PrevTagRequired && !saveData.pastTags.Any(tag => ev.PrevTags.Contains(tag))) ||
                    additionalEventDefData[ev.ID].IsChainLocked())
                {
                    if (!EventChoiceFilters.ignoreChainLocked)
                    {
                        if (verboseStatus)
                            statusDict[ev] += " [CHAIN-LOCKED by tags: " + ev.PrevTags.ToJoinedString() + "]";
                        continue;
                    }
                }

                if (ev.disableInDemo && GConfig.I.demoEnabled)
                {
                    if (verboseStatus)
                        statusDict[ev] += " [DISABLED IN DEMO]";
                }
                else if (ev.unique && additionalEventDefData[ev.ID].HasArrivedOnce)
                {
                    if (verboseStatus)
                        statusDict[ev] += " [UNIQUE ALREADY PASSED]";
                }
                else if (ev.IsLocked() && !EventChoiceFilters.ignoreLocked)
                {
                    if (verboseStatus)
                        statusDict[ev] += " [LOCKED]";
                }
                else
                {
                    if (!ignoreExcluded && !EventChoiceFilters.ignoreChainExcluded)
                    {
                        bool excludedTagFound = false;
                        for (int iExclTags = 0; iExclTags < exclusiveTagsList.Count; iExclTags++)
                        {
                            ExclusiveTagPair exclusiveTagPair = exclusiveTagsList[iExclTags];
                            if (exclusiveTagPair.root == ev.PathRoot && exclusiveTagPair.branch != ev.PathBranch)
                            {
                                excludedTagFound = true;
                                break;
                            }
                        }
                        for (int iExclTags = 0; iExclTags < saveData.hiddenExclTagsList.Count; iExclTags++)
                        {
                            ExclusiveTagPair exclusiveTagPair = saveData.hiddenExclTagsList[iExclTags];
                            if (exclusiveTagPair.root == ev.PathRoot && exclusiveTagPair.branch != ev.PathBranch)
                            {
                                excludedTagFound = true;
                                break;
                            }
                        }

                        if (excludedTagFound)
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [CH-EXCLUDED]";
                            continue;
                        }
                    }

                    if (IsInActiveEvents(ev))
                    {
                        if (verboseStatus)
                            statusDict[ev] += " [ACTIVE]";
                    }
                    else
                    {
                        // Verify that we do not have another prediction that will trigger this same event
                        bool eventAlreadyPredicted = false;
                        foreach (var queuedPrediction in GetAllPredictionsInQueue())
                        {
                            if (queuedPrediction.PredictedAlsoTheEvent() && queuedPrediction.Event == ev)
                            {
                                eventAlreadyPredicted = true;
                                break;
                            }
                        }
                        
                        // Use this like a mono-logic
                        if (EventChoiceFilters.ignoreAlreadyPredicted == false && eventAlreadyPredicted)
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [ALREADY PREDICTED]";
                        }
                        else if (eventsToAvoid.HasElements() && eventsToAvoid.Contains(ev))
                        {
                            if (verboseStatus)
                                statusDict[ev] += " [IN TO-AVOID LIST]";
                        }
                        else
                        {
                            if (!ignoreConstraints)
                            {
                                string errStr = "";
                                if (!CheckConstraints(ev, ref errStr))
                                {
                                    if (verboseStatus)
                                        statusDict[ev] += "  " + errStr;
                                    continue;
                                }
                            }

                            int hotness = -additionalEventDefData[ev.ID].hotness;
                            if (predictionType != PredictionType.Apocalyptic && hotness > GConfig.I.eventCooldownZeroThreshold)
                            {
                                if (verboseStatus)
                                    statusDict[ev] += " [ON COOLDOWN]";
                                // Update cooldown
                                additionalEventDefData[ev.ID].UpdateHotness();
                                continue;
                            }

                            float computedWeight = 0;
                            string reasonString = "";
                            var togetherPred = incomingPrediction;
                            if (customPred != null) togetherPred = customPred;
                            bool byScales = CheckScaleConditionsWeight(togetherPred, ev, bonusThreat, ref computedWeight, ref reasonString);
                            ev.weight = computedWeight;

                            if (ignoreChecksBecauseTooLowStrengthForGood)
                            {
                                ev.weight = 1;
                                byScales = true;
                            }

                            if (FIZZLE_AT_ZERO_THREAT)
                            {
                                if (byScales && ev.Nature == EventNature.Risk && !ev.GetMainClass().isAny &&
                                    ScalesHandler.I.ThreatWithBoss(ev.MainCondition.scale, false) == 0 && bonusThreat == 0)
                                {
                                    reasonString = "Risk with scales at zero";
                                    byScales = false;
                                }
                            }

                            if (byScales == false)
                            {
                                if (verboseStatus)
                                    statusDict[ev] += " [SCALES - " + reasonString + "]";
                            }
                            else if (GConfig.I.PreferEventsThatChainAtLowDepth && !boss && nature != EventNature.Lucky &&
                                     nature != EventNature.Minor && chainDepth <= 1 && !ev.CanNextChain && !EventChoiceFilters.ignoreDirectChain)
                            {
                                if (verboseStatus)
                                    statusDict[ev] += $" [PREFER EVENTS THAT CHAIN (depth is {chainDepth})]";
                                fallbackEvents.Add(ev);
                                recupableEvents.Add(ev);
                            }
                            else if (chainDepth == 0 && ev.Nature == EventNature.Risk && ev.Duration == EventDuration.Flow)
                            {
                                if (verboseStatus)
                                    statusDict[ev] += " [NO SNOWBALL AT DEPTH 0]";
                            }
                            else
                            {
                                validEvents.Add(ev);
                            }
                        }
                    }
                }
            }
        }

        // Merge similar events based on mergedWithEventID
        List<EventDefinition> cleanedValidEvents = new List<EventDefinition>();
        cleanedValidEvents.AddRange(validEvents);
        List<EventDefinition> sameMergedIDEvents = new List<EventDefinition>();
        foreach (var evA in validEvents)
        {
            sameMergedIDEvents.Clear();
            foreach (var evB in validEvents)
            {
                if (evB.ID == evA.ID || 
                    (evB.mergedWithEventID == evA.mergedWithEventID && evB.mergedWithEventID != 0) ||
                    evB.mergedWithEventID == evA.ID ||
                    evA.mergedWithEventID == evB.ID)
                    sameMergedIDEvents.Add(evB);
            }

            if (sameMergedIDEvents.Count > 1 && cleanedValidEvents.Contains(sameMergedIDEvents[0]))
            {
                foreach (var ev in sameMergedIDEvents)
                    cleanedValidEvents.Remove(ev);
                var selectedEv = sameMergedIDEvents.ChooseOne(true);
                cleanedValidEvents.Add(selectedEv);
            }
        }

        validEvents = cleanedValidEvents;

        // No event in this five-duple! Can we select something from the fallbacks?
        if(validEvents.Count == 0)
        {
            if (DConfig.I.eventChoiceVerbose)
                Debug.LogWarning("Filtered events list is EMPTY!");

            if (GConfig.I.RevertToLowerScaleThreats && fallbackEvents.Count > 0)
            {
                float highestThreat = fallbackEvents.Max(x => (x.MainCondition.MinThreat + x.MainCondition.MaxThreat) / 2f);
                Debug.LogWarning($"Using fallback events instead, with highest avg threat being {highestThreat}");
                var fbe = fallbackEvents.Where(x =>
                    Math.Abs((x.MainCondition.MinThreat + x.MainCondition.MaxThreat) / 2f - highestThreat) < 0.0001f);
                validEvents.AddRange(fbe);
                Debug.LogWarning($"We found {validEvents.Count} available maximum threat events");
                for (int i = 0; i < validEvents.Count; i++)
                {
                    validEvents[i].weight = 1;
                }
                Debug.LogError("We are reverting to FALLBACK events (in-threat, or with weak-filters). May not be ideal for UX!\nNote that it is OK if this is to avoid depth-chaining blocks.");
            }

            if (nextChainOnly && validEvents.Count == 0)
            {
                DLog("NEXT event unavailable. Revert to FATED");
                return ChooseNewEvents(chosenClass, nature, ignoreConstraints, ignoreDelta, ignoreExcluded, previousEvent,
                    mustFindIt, nEvents, chosenChoicePath, eventsToAvoid, bonusThreat, chainDepth, predictionType, true);
            }
            
            if (validEvents.Count == 0)
            {
                AbortChooseEvent(chosenClass, nature, mustFindIt: mustFindIt);
                
                if (verboseStatus)
                    PrintStatus(debugString, statusDict);

                stuffToReturn.Add(stubEvent);
                return stuffToReturn;
            }
        }

        float chosenClassStrength =
            incomingPrediction != null ? scalesHandler.GetDangerOrProtectionValue(incomingPrediction.ScaleDef, incomingPrediction, nature == EventNature.Lucky) : 0;

        int computedStrength = incomingPrediction != null
            ? scalesHandler.StrengthMeasuredFromDangerOrThreat(incomingPrediction.ScaleDef, incomingPrediction,
                nature == EventNature.Lucky, true)
            : 0;
        forcedStrength = 0;
        
        if (incomingPrediction != null && incomingPrediction.Boss && nature == EventNature.Lucky)
        {
            SeasonPeriod period = MonoSingleton<YearController>.I.SeasonSequence.PeriodAt(Game.CurrentDay);
            int forcedThreat = Array.IndexOf(MonoSingleton<YearController>.I.SeasonSequence.Periods, period);
            Debug.Log($"Converting BOON event to CURRENT PAGE: {forcedThreat}");
            computedStrength = forcedThreat;
            forcedStrength = computedStrength;
        }
        if (TConfig.I.forcedBossChoice)
        {
            computedStrength = TConfig.I.ForcedEventStrength;
            forcedStrength = computedStrength;
        }
        
        if (nature == EventNature.Apocalyptic || nature == EventNature.ApocalypticLucky)
        {
            computedStrength = Config.MAX_SCALE_VALUE;
            forcedStrength = computedStrength;
        }

        if (incomingPrediction != null)
        {
            if (incomingPrediction.Mortal)
            {
                Debug.Log("Converting MORTAL event to MAX STRENGTH");
                computedStrength = Config.MAX_THREAT_FOR_STRENGTH;
            }
            else
                computedStrength = Mathf.Min(computedStrength, Config.MAX_THREAT_FOR_STRENGTH - 1);
        }

        if (Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.ChaoticEvents))
        {
            computedStrength = CRandom.I.IntControlled(1, Config.MAX_THREAT_FOR_STRENGTH);
        }

        s = $" [Day {Game.CurrentDay} {chosenClass.name}, Nature: {nature}, PredType: {predictionType}, Strength: {computedStrength}, Danger/Prot {chosenClassStrength} - {(fateChainOnly ? "fated" : "after " + previousEvent.name)}]\n";

        debugString += s;
        
        float totalWeight = 0;
        for (int i = validEvents.Count - 1; i >= 0; i--)
        {
            var ev = validEvents[i];
            float rawWeight = ev.weight;

            if (verboseStatus && verbose)
                statusDict[ev] += $" W scales: {rawWeight}";

            // Perform the checks on what events attract or repel
            if (rawWeight > 0)
            {
                float affinityAttractionBonusAndMalus = 0;
                // Check if the attracting/repelling traits from the scene contain this event
                for (int k = 0; k < chanceAffectingTraits.Count; k++)
                {
                    ParameterizedTrait t = chanceAffectingTraits[k];
                    if (t.AttractsEvent(ev))
                    {
                        affinityAttractionBonusAndMalus += 0.1f * t.trait.ProbabilityBonus;
                    }
                    else if(t.RepelsEvent(ev) || t.ImmuneToEvent(ev))
                    {
                        affinityAttractionBonusAndMalus += .1f *t.trait.ProbabilityBonus ;
                    }
                }
                foreach (var chanceForTrait in Game.I.elderDefinitionHandler.GetTraitsFast<EventsChanceElderTrait>())
                {
                    var pairs = ((EventsChanceElderTrait) chanceForTrait).Pairs;
                    for (int j = 0; j < pairs.Length; j++)
                    {
                        EventsChancePair pair = pairs[j];
                        if (ev.traits.Any(tr => tr.ID == pair.Trait.ID))
                        {
                            affinityAttractionBonusAndMalus += pair.Value;
                        }
                    }
                }

                rawWeight *= (1 + affinityAttractionBonusAndMalus);
                rawWeight = Mathf.Max(rawWeight, 0);
                if (verboseStatus && verbose)
                    statusDict[ev] += $" W attracts: {affinityAttractionBonusAndMalus}";
            }

            if (rawWeight > 0)
            {
                if (nextChainOnly)
                {
                    float bonusNatureWeight = 0;
                    switch (ev.Nature)
                    {
                        case EventNature.Weather:
                            bonusNatureWeight = rawWeight * (GConfig.I.EventNatureWeight_Weather - 1);
                            break;
                        case EventNature.Risk:
                            bonusNatureWeight = rawWeight * (GConfig.I.EventNatureWeight_Risk - 1);
                            break;
                        default:
                            bonusNatureWeight = 0;
                            break;
                    }

                    rawWeight += bonusNatureWeight;

                    if (verboseStatus && verbose)
                        statusDict[ev] += $" W nature: {bonusNatureWeight}";
                }
            }

            // Check the rarity factor
            float rarityW = ev.RarityWeight;
            if (Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.ChaoticEvents))
            {
                rarityW = 1;
            }

            rawWeight *= rarityW;
            rawWeight = Mathf.Max(rawWeight, 0);

            if (verboseStatus && verbose)
                statusDict[ev] += $"  W rarity({ev.rarity}): {rawWeight}";

            // Clamp to zero everything that's below zero
            rawWeight = Mathf.Max(0, rawWeight);

            // Change probability based on hotness
            if (rawWeight > 0)
            {
                int hotness = additionalEventDefData[ev.ID].hotness;
                int cooldown = -hotness;
                if (cooldown > GConfig.I.eventCooldownZeroThreshold)
                {
                    rawWeight = 0;
                }
                else if (cooldown > 0)
                {
                    rawWeight /= cooldown + 1;
                }
                else if (hotness > 0)
                {
                    rawWeight *= hotness;
                }

                if (verboseStatus && verbose)
                    statusDict[ev] += $" W hot({hotness}) {rawWeight}";
            }
            
            // Update cooldown
            additionalEventDefData[ev.ID].UpdateHotness();

            // Diminish probability if the event has already been passed
            if (additionalEventDefData[ev.ID].HasArrivedOnce)
                rawWeight *= .2f;
            
            if (rawWeight == 0)
            {
                // We save all useful events for recuperation
                recupableEvents.Add(ev);
            }

            totalWeight += rawWeight;
            if (verboseStatus)
                statusDict[ev] += ("  W TOT: " + rawWeight.ToString("F2")).PadLeft(10);
            
            if (verboseStatus && printDebugStrengthInfo)
            {
                var eventLogic = ev.EventLogicPrefab.GetComponent<EventLogic>();
                var threat = ev.CurrentThreatForParametric;
                statusDict[ev] += $" \tEAV: {eventLogic.EstimatedActionValue(threat, 0, true)}";
            }

            // Track back the new final weight
            ev.weight = rawWeight;
        }

        // Finally remove those validEvents that have zero weight and print the final statistics
        validEvents.RemoveAll(x => x.weight == 0);
        lastPapableEvents.Clear();
        lastPapableEvents.AddRange(validEvents);

        bool eventIsIllegal = true;
        bool secondGo = false;
        
        do
        {
            if (validEvents.Count == 0)
            {
                if (secondGo)
                {
                    break;
                }
                secondGo = true;
                if (DConfig.I.eventChoiceVerbose)
                    Debug.LogWarning("Resorting to recuperable events: " + recupableEvents.Count);
                validEvents = recupableEvents;
                for (int jx = 0; jx < validEvents.Count; jx++)
                {
                    validEvents[jx].weight = 1;
                }

                totalWeight = validEvents.Count;
            }
            
            stuffToReturn = RandomUtilities.WeightedSelectN(validEvents.ToArray(), ev => ev.weight, true, nEvents);
            eventIsIllegal = false;
            
            if (ignoreConstraints == false)
            {
                for (int iChosen = stuffToReturn.Count - 1; iChosen >= 0; iChosen--)
                {
                    string eStr = "";
                    if (!CreateEventLogicPrefab(stuffToReturn[iChosen]).JustCheckExecution(out eStr))
                    {
                        if (verboseStatus)
                            statusDict[stuffToReturn[iChosen]] += " LAZY EXEC CHECK (" + eStr + ")";
                        totalWeight -= stuffToReturn[iChosen].weight;
                        validEvents.Remove(stuffToReturn[iChosen]);
                        stuffToReturn.RemoveAt(iChosen);
                    }
                }
            }
            
            if (!stuffToReturn.HasElements())
            {
                eventIsIllegal = true;
            }
        } while (eventIsIllegal == true);

        if (nextChainOnly && eventIsIllegal)
        {
            DLog("NEXT event unavailable. Revert to FATED");
            return ChooseNewEvents(chosenClass, nature, ignoreConstraints, ignoreDelta, ignoreExcluded, previousEvent,
                mustFindIt, nEvents, chosenChoicePath, eventsToAvoid, bonusThreat, chainDepth, predictionType, true);
        }
        
        if (!stuffToReturn.HasElements())
        {
            if (verboseStatus)
                debugString = "No event found at the end!\n" + debugString;
            AbortChooseEvent(chosenClass, nature, mustFindIt: mustFindIt);

            if (verboseStatus)
                PrintStatus(debugString, statusDict);

            stuffToReturn.Add(stubEvent);
            return stuffToReturn;
        }

        if (verboseStatus)
            debugString = $"(N: {stuffToReturn.Count}: {stuffToReturn.ToJoinedString()}) " + debugString;

        if (verboseStatus)
            PrintStatus(debugString, statusDict);

        if (verboseStatus)
            CompleteChoices += stuffToReturn.ToJoinedString() + " " + s;
        
        foreach (var e in stuffToReturn)
        {
            e.NSelected++;
        }
        
        if (incomingPrediction != null)
        {
            incomingPrediction.saveData.ArrivalDanger = (int) chosenClassStrength;
            incomingPrediction.saveData.ArrivalStrength = computedStrength;
            Debug.Log($"THREAT assigned for prediction {incomingPrediction}: {computedStrength}");
        }
        
        return stuffToReturn;
    }

    public List<ParameterizedTrait> RetrieveChanceAffectingTraits()
    {
        List<ParameterizedTrait> ts = new List<ParameterizedTrait>();
        List<Creature> creatures = Game.I.creaturesHandler.GetAllCreatures();
        for (int i = 0; i < creatures.Count; i++)
        {
            var trs = creatures[i].GetAllTraits();
            for (int j = 0; j < trs.Count; j++)
            {
                ParameterizedTrait t = trs[j];
                if (t.trait.IsAttractingOrRepelling)
                {
                    ts.Add(t);
                }
            }
        }

        for (int i = 0; i < Game.I.buildingsHandler.currentBuildings.Count; i++)
        {
            List<ParameterizedTrait> trs = Game.I.buildingsHandler.currentBuildings[i].GatherAllBuildingTraits();
            for (int j = 0; j < trs.Count; j++)
            {
                ParameterizedTrait t = trs[j];
                if (t.trait.IsAttractingOrRepelling)
                {
                    ts.Add(t);
                }
            }
        }

        return ts;
    }

    private void ComputeScaleThreat(ScaleDefinition scale, int strengthMod, out int scaleThreatSign, out int incomingThreat, EventPrediction predToCheck)
    {
        int scaleThreat = scale.eventClass.isAny ? 0 : scalesHandler.ThreatWithBoss(scale, false);

        scaleThreatSign = (int) Mathf.Sign(scaleThreat);
        scaleThreat = Mathf.Abs(scaleThreat);
        scaleThreat += strengthMod;

        incomingThreat = Mathf.Max(0, scaleThreat + latestRolledThreatDelta);
        incomingThreat = Mathf.Clamp(incomingThreat, 0, Config.MAX_SCALE_VALUE);

        if (scaleThreat > 0 && incomingThreat == 0)
        {
            latestRolledThreatDelta = 0;
            incomingThreat = Mathf.Max(0, scaleThreat + latestRolledThreatDelta);
        }

        if (GConfig.I.DangerDefinesEventStrength)
        {
            incomingThreat = scalesHandler.StrengthMeasuredFromDangerOrThreat(scale, predToCheck, false, true);
        }
    }

    public bool CheckConstraints(EventDefinition eDef, ref string errorStr)
    {
        EventLogic prefabEventLogic = CreateEventLogicPrefab(eDef);

        string errCondStr = "";
        if (!eDef.BaseConstraintsAreValid(out errCondStr))
        {
            errorStr = " [WRONG BASE CONSTRAINTS (" + errCondStr + ")]";
            return false;
        }

        if (prefabEventLogic == null)
        {
            Debug.LogError(eDef.name + " does not have EVENT LOGIC!");
            errorStr = " [NO EVENT LOGIC!]";
            return false;
        }

        if (!prefabEventLogic.ConstraintsAllValid(out errCondStr))
        {
            errorStr = " [WRONG CONSTRAINTS (" + errCondStr + ")]";
            return false;
        }

        if (!prefabEventLogic.JustCheckExecution(out errCondStr, true))
        {
            errorStr += " [WRONG EXEC CHECK (" + errCondStr + ")]";
            return false;
        }

        return true;
    }

    void PrintStatus(string prependStr, Dictionary<EventDefinition, string> statusDict)
    {
        string s = prependStr;

        for (int i = 0; i < allEventDefinitions.Count; i++)
        {
            EventDefinition ev = allEventDefinitions[i];
            if (statusDict.ContainsKey(ev))
            {
                s += statusDict[ev] + "\n";
            }
        }

        string str = "";
        int count = 0;

        lastPapableEvents.Clear();
        for (int i = 0; i < allEventDefinitions.Count; i++)
        {
            EventDefinition ev = allEventDefinitions[i];
            if (statusDict.ContainsKey(ev) && ev.weight > 0)
            {
                ev.NPapable++;
                count++;
                str += statusDict[ev] + "\n";
                lastPapableEvents.Add(ev);
            }
        }

        nPapableEvents = count;

        DLog($">> CHOICE STATUS: Papable {count} \n{s}");
        if (DConfig.I.eventVerboseChoiceStatus)
            CompleteChoiceStatus += "\n\n>> Choice at day " + Game.CurrentDay + "\n\n" + s;

        DLog($"papable events: {count}\n{str}");
        if (DConfig.I.eventVerboseChoiceStatus)
            CompleteChoiceStatus += "\nPapable: \n\n" + str;
    }

    void AbortChooseEvent(EventClass chosenClass, EventNature chosenNature, EventDefinition prevEvent = null, bool mustFindIt = false)
    {
        if (mustFindIt)
        {
            if (prevEvent != null)
            {
                Debug.LogError($"NO EVENT AFTER {prevEvent.name} [{chosenNature} ]");
            }
            else
            {
                Debug.LogError($"NO EVENT AT {chosenClass.name} [{chosenNature} ]");
            }
        }

        PrepareStubEvent(chosenClass, chosenNature);

        if (DConfig.I.eventVerboseChoiceStatus)
        {
            PrintStatus("", statusDict);
        }
    }

    EventDefinition PrepareStubEvent(EventClass chosenClass, EventNature nature)
    {
        stubEvent.classes[0] = chosenClass;
        stubEvent.Nature = nature;
        if (chosenClass.scale != null && stubEvent.scaleConditions.HasElements())
        {
            stubEvent.scaleConditions[0].scale = chosenClass.scale;
        }

        return stubEvent;
    }
    
    EventDefinition PrepareFallbackEvent1(EventDefinition incomingEvent)
    {
        if (incomingEvent.GetMainClass().isAny)
        {
            return FindEventByName("CSS_Fallback_ANY");
        }
        return FindEventByName("CSS_Fallback_" + incomingEvent.MainCondition.scale.name);
    }
    
    EventDefinition PrepareFallbackEvent2(EventDefinition incomingEvent)
    {
        if (incomingEvent.GetMainClass().isAny)
        {
            return FindEventByName("CSS_Fallback2_ANY");
        }
        return FindEventByName("CSS_Fallback2_" + incomingEvent.MainCondition.scale.name);
    }
    
    // Returns a "weight" but try to use "unlike" probability as 0 is always unselectable!
    bool CheckScaleConditionsWeight(EventPrediction pred, EventDefinition _e, int strengthMod, ref float w, ref string error)
    {
        if (TConfig.I.ignoreScaleConstraints || EventChoiceFilters.ignoreThreatRanges || Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.ChaoticEvents))
        {
            w = 1;
            return true;
        }

        if (_e.GetMainClass().isAny)
        {
            if (_e.Nature == EventNature.Minor || _e.scaleConditions.HasElements() == false)
            {
                w = 1;
                return true;
            }
        }
        
        w = 0;
        int maxValue = 0;
        for (int cond = 0; cond < _e.scaleConditions.Count; cond++)
        {
            ScaleCondition scaleCondition = _e.scaleConditions[cond];
            float weight = 0;

            Debug.Assert(scaleCondition.scale != null, "Event " + _e.name + " has a NULL scale condition!");
            if (scaleCondition.scale == null)
            {
                w = 0;
                error = "NULL SCALE";
                continue;
            }

            ScaleDefinition scaleDefToUse = scaleCondition.scale;
            if (scaleCondition.scale.eventClass.isAny)
            {
                scaleDefToUse = pred.ScaleDef;
            }

            int auxStrengthMod = cond == 0 ? strengthMod : 0; // strength mod is only for the first condition - this way we have more 'deterministic' event choices
            // we ignore danger... as the strength is now coming from the prediction
            int scaleThreatSign, incomingThreat;
            ComputeScaleThreat(scaleDefToUse, auxStrengthMod, out scaleThreatSign, out incomingThreat, pred);

            int strengthToCheck = incomingThreat * (scaleThreatSign);
            if (incomingPrediction != null && !incomingPrediction.Mortal)
                strengthToCheck = Mathf.Min(strengthToCheck, Config.MAX_THREAT_FOR_STRENGTH - 1);
            if (forcedStrength > 0)
                strengthToCheck = forcedStrength;

            int min = scaleCondition.MinThreat;
            int max = scaleCondition.MaxThreat;

            if (strengthToCheck < min || strengthToCheck > max)
            {
                w = 0;
                bool isLowerWithElementsOfTheSameSign = strengthToCheck >= 0
                    ? strengthToCheck > max
                    : strengthToCheck < min;
                isLowerWithElementsOfTheSameSign &= Mathf.Sign(strengthToCheck) ==
                                                    Mathf.Sign(strengthToCheck >= 0 ? max : min);
                if (isLowerWithElementsOfTheSameSign)
                    error = string.Format("THREAT RANGE - TOO LOW (strength {0} event range {1} - {2})",
                        strengthToCheck, min, max);
                else
                    error = string.Format("THREAT RANGE - TOO HIGH (strength {0} event range {1} - {2})",
                        strengthToCheck, min, max);

                if (GConfig.I.RevertToLowerScaleThreats && isLowerWithElementsOfTheSameSign)
                {
                    fallbackEvents.Add(_e);
                    return false;
                }
                else
                {
                    return false;
                }
            }

            // Contribute to the weight
            int deltaAbs = incomingThreat - Mathf.Abs(scaleCondition.ActualMinValue);
            deltaAbs = Mathf.Clamp(deltaAbs, 0, 3);

            float deltaWeight = 1 - (deltaAbs * 1f / 3f) * .8f;

            if (deltaWeight > 0)
                weight = deltaWeight;
            else
                weight = 0;

            w = Mathf.Max(w, weight);

            // If it is the definitive condition or if it's forced skip any weight randomization
            if (scaleCondition.anyThreat)
            {
                w = 1;
            }

            maxValue = Mathf.Max(maxValue, Mathf.Abs(scaleCondition.minValue));
        }

        w = Mathf.Max(w, 0);
        
        // Very, very small random factore to create some differentiation
        float finalRndFactor = 0.0001f * maxValue;
        w = Mathf.Max(w, finalRndFactor);
        return true;
    }

    public int DayAtNextFlowChange(ScaleDefinition scale)
    {
        for (int i = Game.CurrentDay; i < YearController.TotalTurns; i++)
        {
            if (DiffToTargetFlow(scale, i) != 0) return i;
        }

        return 0;
    }

    public bool HasPredictedFlow(EventClass eventClass)
    {
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction eventPrediction = nextPredictionsList[i];
            if (eventPrediction.eventClass == eventClass && eventPrediction.nature == EventNature.ScaleFlow)
                return true;
        }

        return false;
    }

    public bool NeedsFlowEvent(EventClass eventClass)
    {
        if (HasPredictedFlow(eventClass))
            return false;

        return DiffToTargetFlow(eventClass.scale) != 0;
    }

    public int DiffToTargetFlow(ScaleDefinition scaleDef, int forcedDay = -1)
    {
        int targetFlowValue = scalesHandler.GetScaleTargetValue(scaleDef, forcedDay);
        int currentFlowValue = scalesHandler.GetFlowOnlyValue(scaleDef);
        return targetFlowValue - currentFlowValue; // negative means we need to push down the flow
    }

    static EventNature[] defaultNaturesToConsider = new EventNature[] {EventNature.Risk, EventNature.ToBe};

    public EventNature ChooseRndPredictionEventNature(EventClass eventClass)
    {
        // We could have here all the triggers to choose an event nature... currently we consider the following
        if (useForcedEventNature)
            return forcedEventNature;
        
        if (eventClass.isFixed)
            return eventClass.Nature;

        if (scalesHandler.GameplayScales.Contains(eventClass.scale) == false)
        {
            // Tutorial scenarios we could be predicting a class we do not have in the scales...
            Debug.LogError("Checking for scale " + eventClass.scale.name + " in the scales handler but it is not there!");
            return EventNature.Risk;
        }
        
        // If a scale is not created yet (first time that event class !
        if (scalesHandler.GetRawValue(eventClass.scale) == 0)
        {
            EventNature forcedNature = EventNature.Weather;
            DLog($"EventNature - at 0, forcing to {forcedNature}");
            return forcedNature;
        }

        if (Game.I != null && IsInWeatherCooldown())
        {
            DLog($"EventNature - weather too soon, forcing Risk instead");
            return EventNature.Risk;
        }

        // Choose the natures based on how we would like the events to be composed overall, 
        // i.e.: I would like more random events, flat events, allied/enemy events

        float[] prob = new float[]
        {
            GConfig.I.EventNatureWeight_Weather, GConfig.I.EventNatureWeight_Risk
        };

        EventNature nature = RandomUtilities.WeightedSelect(allRandomizableNatures, prob);
        
        DLog($"EventNature - randomly selected {nature}");
        
        return nature;
    }

    private bool IsInWeatherCooldown()
    {
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction p = nextPredictionsList[i];
            if (p.PredictedAlsoTheEvent())
            {
                if (p.Duration == EventDuration.Weather || p.Duration == EventDuration.WeatherShort)
                    return true;
            }
        }

        if (currentWeatherEventLogic != null)
            return true;
        return false;
    }

    public bool HasSomePredictions()
    {
        if (!GConfig.I.EnabledEvents) return false;
        
        return nextPredictionsList.Count > 0 || HasSomeForcedEvent;
    }

    public bool HasSomePredictionsOfClass(EventClass eventClass)
    {
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            if (nextPredictionsList[i].eventClass == eventClass)
                return true;
        }

        return false;
    }

    public bool HasPreparedEvent()
    {
        if (!GConfig.I.EnabledEvents) return false;
        
        return _hasPreparedEvent;
    }

    public bool TraitIsInActiveContinuousEvents(EventTrait eventTrait)
    {
        for (int i = 0; i < currentActiveEventLogics.Count; i++)
        {
            EventLogic el = currentActiveEventLogics[i];
            if (el.Continuous)
            {
                if (el.GetEventDefinition().HasTrait(eventTrait))
                    return true;
            }
        }

        return false;
    }

    public bool IsInActiveEvents(EventDefinition e)
    {
        for (int i = 0; i < currentActiveEventLogics.Count; i++)
        {
            if (currentActiveEventLogics[i].GetEventDefinition() == e)
                return true;
        }

        return false;
    }
    
    public bool IsInActiveEvents(EventLogic el)
    {
        for (int i = 0; i < currentActiveEventLogics.Count; i++)
        {
            if (currentActiveEventLogics[i] == el)
                return true;
        }

        return false;
    }

    public IEnumerator AnimateArrivedEventUICO()
    {
        EventDefinition todayEvent = GetTodayEvent();
        if (!todayEvent)
            yield break;

        DLog("Event arrival UI for event: " + todayEvent.name);

        if (!FasterEventsAfterFirstTime || !todayEvent.IsSeenThisGame())
        {
            if (_arrivedEventDetails.isNull)
                _arrivedEventDetails.Set(arrivedEventGUI.GetComponentInChildren<UIArrivedEventDetails>(true));
            _arrivedEventDetails.reference.SetEventPrediction(justPassedPrediction);
            arrivedEventGUI.SetActive(true);

            EventSeverity severity = todayEvent.Severity;
            _arrivedEventDetails.reference.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, severity == EventSeverity.minor ? 172 : 316);

            arrivedEventGUI.SetEvent(todayEvent, latestArrivedEventLogic);

            switch (severity)
            {
                case EventSeverity.strong:
                case EventSeverity.apocalyptic:
                    Game.I.audioController.Play("event_arrived_bad", jingle: true);
                    yield return arrivedEventGUI.AnimateRoutineStrong();
                    break;
                case EventSeverity.simple:
                    Game.I.audioController.Play("event_arrived_bad", jingle: true);
                    yield return arrivedEventGUI.AnimateRoutineEasy();
                    break;
                case EventSeverity.good:
                    Game.I.audioController.Play("success1", jingle: true);
                    yield return arrivedEventGUI.AnimateRoutineEasy();
                    break;
                case EventSeverity.minor:
                    Game.I.audioController.Play("success4", jingle: true);
                    yield return arrivedEventGUI.AnimateRoutineEasy();
                    break;
            }

            StaticInput.ForceInGameStartFocusOn(_arrivedEventDetails.reference.GetComponentInParent<InputFocusGroupNonGeneric>());

            while (arrivedEventGUI.IsShown())
            {
                yield return null;
            }
        }
    }

    public void PrintActiveEvents()
    {
        string s = "EventController: Current active events:";
        int iActive = 0;
        for (int i = 0; i < currentActiveEventLogics.Count; i++)
        {
            EventLogic el = currentActiveEventLogics[i];
            s += $"\n{iActive} {el.name}";
            iActive++;
        }
        
        DLog(s);
    }

    public void PrintPastPredictions()
    {
        string s = "EventController: Past predictions:";
        int iIndex = 0;
        for (int i = 0; i < pastPredictionsList.Count; i++)
        {
            EventPrediction eventPrediction = pastPredictionsList[i];
            s += $"\n({iIndex})  {eventPrediction.DayOfArrival}: {eventPrediction.GetAvailableName()}";
            iIndex++;
        }

        DLog(s);
    }

    void DLog(string s)
    {
        if (DConfig.I.eventControllerVerbose)
            Debug.Log("[EventController] " + s);
    }

    public string GetPastEventsListString()
    {
        string s = "Appeared events:";
        for (int i = 0; i < pastEventsList.Count; i++)
        {
            EventDefinition ev = pastEventsList[i];
            if (ev == null)
            {
                Debug.LogError("Loaded with NULL event?");
                continue;
            }

            s += $"\n {ev.name} ({ev.GetMainClass().name})";
        }

        return s;
    }

    public List<EventDefinition> GetPastEvents()
    {
        return pastEventsList;
    }

    #region LOGGING
    void StartLogging()
    {
        if (SAVE_EVENTS_LOG)
        {
            file = File.CreateText(string.Format("{0}/event_logs/events_{1:dd-MM-yyyy_HH-mm-ss}.txt",
                Application.dataPath, DateTime.Now));
            file_string_total = "";
            file_string_daily_events = "";
        }
    }

    void EndLogging()
    {
        if (SAVE_EVENTS_LOG && file != null)
        {
            file.Write(file_string_daily_events);
            file.Write(file_string_total);
            file.Close();
        }
    }
    #endregion

    public bool LatestPredictionHasSuccessfullyArrived()
    {
        if (justPassedPrediction == null) return false;
        return justPassedPrediction.WasFulfilled();
    }

    public bool HasSomeForcedEvent => HasSomeForcedDebugEvents() || forcedNextEvent != null || Config.TEST_ALL_EVENTS;

    public bool HasSomeForcedDebugEvents()
    {
        return forcedDebugEvents != null && forcedDebugEvents.Length > forcedDebugEventSequentialIndex;
    }

    public bool HasSomeForcedPrediction => forcedNextPrediction == null || (nextForcedDebugPrediction != null);

    public bool TheOracleHasAppeared => _theOracleHasAppeared;

    public bool WeCanShowPredictions()
    {
        return true;
    }

    public bool PredictionsAreEnabled(int offset = 0)
    {
        return Game.CurrentDay >= GConfig.I.turnsBeforeVisionsStart + offset;
    }

    public bool AnEventHasBeenSeen()
    {
        return _anEventHasBeenSeen;
    }

    public bool AnEventTriggeredByScalesHasBeenSeen()
    {
        IEnumerator<int> enumerator = _anEventTriggeredByScaleHasBeenSeen.Keys.GetEnumerator();
        while (enumerator.MoveNext())
        {
            int id = enumerator.Current;
            if (_anEventTriggeredByScaleHasBeenSeen[id])
                return true;
        }

        return false;
    }

    public bool AnEventTriggeredByScalesHasBeenSeen(ScaleDefinition scale)
    {
        if (!_anEventTriggeredByScaleHasBeenSeen.ContainsKey(scale.ID))
            return false;
        return _anEventTriggeredByScaleHasBeenSeen[scale.ID];
    }

    public void SetEventOfClassSeen(EventClass ec)
    {
        if(_eventOfClassWitnessed != null)
            _eventOfClassWitnessed[ec.ID] = true;
    }
    
    public bool AnEventOfClassHasBeenSeen(EventClass ec)
    {
        return _eventOfClassWitnessed[ec.ID];
    }
    
    public void SetEventOfSeveritySeen(EventSeverity es)
    {
        if (_eventOfSeverityWitnessed != null && _eventOfSeverityWitnessed.Contains((int) es) == false)
            _eventOfSeverityWitnessed.Add((int) es);
    }
    
    public bool AnEventOfSeverityHasBeenSeen(EventSeverity es)
    {
        if (!GConfig.I.EnabledEvents)
            return false;
        return _eventOfSeverityWitnessed.Contains((int) es);
    }

    public void BlockEventTrait(EventTrait trait)
    {
        blockedEventTraits[trait.ID] = true;
    }

    public bool HasBlockedTrait(EventTrait trait)
    {
        return blockedEventTraits.ContainsKey(trait.ID);
    }

    public void IncreaseClassHotness(EventClass ec, int nTurns)
    {
        eventClassChooser.IncreaseChanceHotness(ec, nTurns);
    }

    public void LogTestingError(EventDefinition def, string s)
    {
        string errS = def.name + ": " + s;
        testingString += "\n" + errS;
        Debug.LogError(errS);
    }

    public void SaveEventStatusToFile()
    {
        string path = string.Format("{0}/../event_logs/events_{1:dd-MM-yyyy_HH-mm-ss}.txt",
            Application.dataPath, DateTime.Now);
        StreamWriter file = File.CreateText(path);
        file.Write(CompleteChoices);
        file.Write("\n\n" + CompleteChoiceStatus);
        file.Close();
        Debug.LogError("Written event log to " + path);
    }
    
    public EventControllerSaveData saveData = new EventControllerSaveData();
    
    public List<ExclusiveTagPair> exclusiveTagsList
    {
        get => saveData.exclusiveTagsList;
        set => saveData.exclusiveTagsList = value;
    }

    public bool IsPredArrivingSoon(ScaleDefinition scaleDef, int daysDelta = 0, bool checkPreventability = false, bool skipTodayInstance = false)
    {
        var allPreds = nextPredictionsList;
        if (allPreds.IsEmpty()) return false;
        
        EventPrediction thisPredRightAway = null;
        for (int i = 0; i < allPreds.Count; i++)
        {
            EventPrediction pr = allPreds[i];
            if (pr.ScaleDef.ID == scaleDef.ID &&
                pr.IsMinor == false &&
                pr.IsArrivingSoon(daysDelta)
                && (checkPreventability == false || (SCALES_SLEEP_ON_UNPREVENTABLE == false || pr.IsPreventable())))
            {
                if (skipTodayInstance || pr.IsTodayInstance() == false)
                {
                    thisPredRightAway = pr;
                    break;
                }
            }
        }

        if (thisPredRightAway != null)
        {
            return true;
        }

        return false;
    }

    public int NextStrengthMod(ScaleDefinition scaleDef, bool fixUseBossValue = false)
    {
        if (apocalypseController.Arrived)
            return 1; // at least one strength, if apocalypse is arrived
        
        if (incomingPrediction != null && incomingPrediction.ScaleDef == scaleDef && incomingPrediction.saveData.StrengthMod > 0)
        {
            if (fixUseBossValue || incomingPrediction.IsPassed() == false)
                return incomingPrediction.saveData.StrengthMod;
        }
        var allPreds = nextPredictionsList;
        if (allPreds.IsEmpty()) return 0;

        // When passing a turn, the incoming prediction is always counting as current day... fixing by checking only the latest
        int deltaDay = Game.I.IsAnyPassTurnTime() ? -1 : 0;
        EventPrediction thisPredRightAway = null;
        for (int i = 0; i < allPreds.Count; i++)
        {
            EventPrediction pr = allPreds[i];
            if (pr.ScaleDef == scaleDef &&
                pr.IsArrivingSoon(deltaDay) &&
                pr.saveData.StrengthMod > 0)
            {
                thisPredRightAway = pr;
                break;
            }
        }
        if (thisPredRightAway != null)
        {
            return thisPredRightAway.saveData.StrengthMod;
        }
        
        return 0;
    }

    public EventPrediction NextPredictionOfScale(ScaleDefinition scaleDef)
    {
        var allPreds = nextPredictionsList;
        EventPrediction pred = null;
        int minTurn = int.MaxValue;
        for (int i = 0; i < allPreds.Count; i++)
        {
            EventPrediction pr = allPreds[i];
            if (pr.ScaleDef == scaleDef && !pr.Completed)
            {
                if (pr.PredictedArrivalTurn < minTurn)
                {
                    pred = pr;
                    minTurn = pr.PredictedArrivalTurn;
                }
            }
        }

        return pred;
    }

    public void AddExclusiveBranching(EventDefinition eDef, bool hidden)
    {
        if (!GConfig.I.EnableExclusiveChains)
            return;
        if (!eDef.HasExclusivePath)
            return;

        if (hidden)
        {
            if (!saveData.hiddenExclTagsList.Contains(eDef.chainExclusiveTags))
                saveData.hiddenExclTagsList.Add(eDef.chainExclusiveTags);
        }
        else
        {
            if (saveData.hiddenExclTagsList.Contains(eDef.chainExclusiveTags))
                saveData.hiddenExclTagsList.Remove(eDef.chainExclusiveTags);
            if (!exclusiveTagsList.Contains(eDef.chainExclusiveTags))
                exclusiveTagsList.Add(eDef.chainExclusiveTags);
        }
    }

    public IEnumerable<EventDefinition> GetExcludedEventsAfter(EventDefinition fromEvent)
    {
        if (fromEvent.HasExclusivePath)
        {
            string exclusiveTagRoot = fromEvent.PathRoot;
            List<EventDefinition> allEvs = GetAllEventDefinitions();
            for (int iEv = 0; iEv < allEvs.Count; iEv++)
            {
                EventDefinition evRoot = allEvs[iEv];
                if (evRoot.PathRoot == exclusiveTagRoot && evRoot.PathBranch != fromEvent.PathBranch)
                    yield return evRoot;
            }
        }
    }

    public EventStatistics ComputeStatistics()
    {
        
        EventStatistics stats = new EventStatistics();
        List<EventDefinition> allEvents = GetAllEventDefinitions();
        List<EventDefinition> appearedEvents = pastEventsList;

        int countTotalAvailableEvents = allEvents.Count;
        int countTotalEventsAppeared = appearedEvents.Count;
        int countDistinctEventsAppeared = appearedEvents.Distinct().Count();
        int daysPassed = Game.CurrentDay;

        stats.totalAvailableEvents = countTotalAvailableEvents;
        stats.totalEventsAppeared = countTotalEventsAppeared;
        stats.totalDistinctEventsAppeared = countDistinctEventsAppeared;
        stats.totalDaysPassed = daysPassed;

        Debug.Log(""
                  + "STATISTICS:\n"
                  + $"Total events found: {countTotalEventsAppeared}\n"
                  + $"Total days passed: {daysPassed}\n"
                  + $"Events per day: {stats.numEventsPerDay}\n"
                  + $"Distinct events found: {(countDistinctEventsAppeared + "/" + countTotalAvailableEvents)} ({stats.totEventsFoundPercent * 100:0}%)\n"
                  + "\nALL EVENTS: \n"
                  + PrintStats(allEvents)
                  + "\nAPPEARED EVENTS: \n"
                  + PrintStats(appearedEvents)
                  + "\nAPPEARED DISTINCT EVENTS: \n"
                  + PrintStats(appearedEvents.Distinct().ToList())
                  + "\nAppeared events list: \n"
                  + appearedEvents.ToJoinedString("", "", "\n")
        );

        return stats;
    }

    public string PrintChainStats()
    {
        List<EventDefinition> allEvents = GetAllEventDefinitions();
        
        Dictionary<string, int> prevTags = new Dictionary<string, int>();
        Dictionary<string, int> currentTags = new Dictionary<string, int>();
        HashSet<string> allTags = new HashSet<string>();

        for (int i = 0; i < allEvents.Count; i++)
        {
            EventDefinition def = allEvents[i];
            if (def == null) continue;
            for (int iPrev = 0; iPrev < def.PrevTags.Length; iPrev++)
            {
                string prev = def.PrevTags[iPrev];
                if (prevTags.ContainsKey(prev) == false)
                {
                    prevTags[prev] = 0;
                }
                prevTags[prev]++;
                allTags.Add(prev);
            }
            for (int iPrev = 0; iPrev < def.CurrentTags.Length; iPrev++)
            {
                string cur = def.CurrentTags[iPrev];
                if (!currentTags.ContainsKey(cur))
                {
                    currentTags[cur] = 0;
                }
                currentTags[cur]++;
                allTags.Add(cur);
            }
        }

        string s = "";
        foreach (string tag in allTags)
        {
            s += $"\n{(prevTags.ContainsKey(tag) ? prevTags[tag] : 0):D2} -> {(currentTags.ContainsKey(tag) ? currentTags[tag] : 0):D2}: {tag}";
        }

        return s;
    }

    public string PrintStats(List<EventDefinition> events)
    {
        string s = "";
        s += $"Total events: {events.Count}\n";
        s += $"Total LUCKY events: {events.Count(e => e.IsLucky())}\n";
        s += $"Total APOCALYPSE events: {events.Count(e => e.IsApocalypse())}\n";
        s += $"Total WEATHER events: {events.Count(e => e.IsWeather())}\n";
        s += $"Total SEASON events: {events.Count(e => e.IsSeason())}\n";
        s += $"Total CHOICE events: {events.Count(e => e.IsChoice())}\n";
        
        s += $"Meta-Natures: \n - Non.Risk: {events.Count(e => !e.IsRisk())}\n";
        s += $" - Risk: {events.Count(e => e.IsRisk())}\n";

        int[] rarities = new int[] {1, 2, 3, 4, 5, 6};
        EventNature[] natures = new EventNature[]
            {EventNature.ScaleFlow, EventNature.Weather, EventNature.Season, EventNature.Risk, EventNature.Apocalyptic, EventNature.Lucky, EventNature.Minor, EventNature.ApocalypticLucky};
        string[] classNature = new[] {"Heat", "Cold", "Serenity", "Health", "Nature"};
        int[] scaleStrength = new int[] {0, 1, 2, 3, 5, 6, 7};
        EventSeverity[] severity = new[] {EventSeverity.apocalyptic, EventSeverity.good, EventSeverity.simple, EventSeverity.strong, EventSeverity.minor};

        var filterSeverity = CreateFilter(severity, (e, v) => e.Severity == v);
        var filterRarity = CreateFilter(rarities, (e, v) => e.rarity == v);
        var filterNature = CreateFilter(natures, (e, v) => e.Nature == v);
        var filterClass = CreateFilter(classNature, (e, v) => e.GetMainClass().name == v);
        var filterMagnitude = CreateFilter(scaleStrength, (e, v) => e.HasSomeScaleConditions() && e.scaleConditions[0].minValue == v);

        var minNumber = 3;
        var compFilterstring = "Rarity-Scale-Condition\n";
        EvaluateFilters(ref compFilterstring, events, minNumber, filterRarity, filterClass, filterMagnitude);
        
        return s;
    }

    void AppendStats<T>(ref string s, List<EventDefinition> events, T[] values, Func<EventDefinition, T, bool> evalFunc)
    {
        foreach (var v in values)
        {
            s += $" {v}: {events.Count(e => evalFunc(e, v))}\n";
        }
    }

    Filter CreateFilter<T>(T[] values, Func<EventDefinition, T, bool> evalFunc)
    {
        return new Filter<T>()
        {
            values = values,
            evalFunc = evalFunc
        };
    }

    // Works with only one AND for now (can be improved in future)
    void EvaluateFilters(ref string s, List<EventDefinition> originalList, int minNumber, params Filter[] filters)
    {
        List<FilteredList> baseLists = new List<FilteredList>();
        baseLists.Add(new FilteredList()
        {
            list = originalList, header = ""
        });
        
        for (int iF = 0; iF < filters.Length; iF++)
        {
            Filter f = filters[iF];
            List<FilteredList> outList = new List<FilteredList>();
            for (int i = 0; i < baseLists.Count; i++)
            {
                FilteredList eList = baseLists[i];
                f.ExtractLists(eList, outList);
            }

            baseLists = outList;
        }

        foreach (FilteredList list in baseLists)
        {
            s += " " + list.header + ": ";
            int count = list.list.Count;
            if (count < minNumber)
                s += "TOO LOW!";
            s += count + "\n";
        }
    }
    
    private abstract class Filter
    {
        public abstract void ExtractLists(FilteredList eList, List<FilteredList> outLists);
    }

    private class Filter<T> : Filter
    {
        public T[] values;
        public Func<EventDefinition, T, bool> evalFunc;

        public override void ExtractLists(FilteredList eList, List<FilteredList> outLists)
        {
            foreach (T v in values)
            {
                List<EventDefinition> innerDefs = eList.list.LWhere(e => evalFunc(e, v));
                FilteredList innerList = new FilteredList
                {
                    header = $"{eList.header}-{v}", list = innerDefs
                };
                outLists.Add(innerList);
            }
        }
    }

    private class FilteredList
    {
        public string header;
        public List<EventDefinition> list = new List<EventDefinition>();
    }

    public int ForcedDanger => EventDefinition.StrengthToDangerThreshold(ForcedStrength);

    public void ReplaceCurrentEventWith(EventDefinition ev, bool fixBossTwoEventsBug = false)
    {
        pastEventsList.Remove(todayEvent);
        Debug.Log($"REPLACING TODAY EVENT WITH {ev.name}");
        if (!fixBossTwoEventsBug)
        {
            incomingEventLogic = PrepareEvent(ev);
        }
        todayEvent = ev;
        justPassedPrediction.Event = ev;
        if (!fixBossTwoEventsBug)
        {
            justPassedPrediction.AssignLogic(incomingEventLogic);
        }
        pastEventsList.Add(ev);
    }

    public void ExecuteEffectsOnTerrain(EventLogic eventLogic, MapTerrain terrain)
    {
        // terrain effects
        if (eventLogic is TerrainEventLogic)
        {
            StartCoroutine((eventLogic as TerrainEventLogic).InternalExecutionPerTargetCO(terrain));
            
            if (terrain.HasNonTaskBuilding())
            {
                var buildingEffects = eventLogic.GetComponentsInChildren<BuildingEventEffect>(true);
                foreach (var effect in buildingEffects)
                {
                    StartCoroutine(effect.PerformSingle(terrain.ActualBuilding));
                }
            }
        }
        // building effects
        else if (eventLogic is BuildingEventLogic)
        {
            if (terrain.HasNonTaskBuilding())
            {
                StartCoroutine((eventLogic as BuildingEventLogic).InternalExecutionPerTargetCO(terrain.ActualBuilding));
            }
        }
    }

    public bool IsScaleAwake(ScaleDefinition scale, int deltaDays = 0, bool onlyIfPredictionUIsAreVisible = true)
    {
        if (Game.I.scalesHandler.GetBalance(scale).saveData.Enabled == false)
            return false;
        
        if (apocalypseController != null && apocalypseController.Arrived)
        {
            return true;
        }

        if (IsPredArrivingSoon(scale, deltaDays, true))
        {
            if (onlyIfPredictionUIsAreVisible)
            {
                for (int i = 0; i < Game.I.uiPredictionList.UIPredictions.Count; i++)
                {
                    IUIPrediction uiPred = Game.I.uiPredictionList.UIPredictions[i];
                    if (uiPred.EventPrediction.AwakesScale(scale))
                        return true;
                }
            }
            else
            {
                return true;
            }
        }
        
        if (incomingPrediction != null && !incomingPrediction.Completed && incomingPrediction.AwakesScale(scale))
        {
            return true;
        }
        
        return false;
    }

    public bool EventComingUpFor(EventClass eventClass, EventNature[] naturesToConsider = null, int upToArrivalDay = 0)
    {
        if (naturesToConsider == null)
            naturesToConsider = defaultNaturesToConsider;
        
        for (int i = 0; i < nextPredictionsList.Count; i++)
        {
            EventPrediction p = nextPredictionsList[i];
            if ((eventClass.isTemperature && p.eventClass.isTemperature) || p.eventClass.ID == eventClass.ID)
            {
                // Will it be specifically that
                bool natureMatches = false;
                foreach (EventNature nature in naturesToConsider)
                {
                    if (p.IncomingNature == nature)
                    {
                        natureMatches = true;
                        break;
                    }
                }

                if (natureMatches && p.GetArrivesInVisionRangePlusDelta())
                {
                    if (upToArrivalDay == 0 || p.PredictedArrivalTurn <= upToArrivalDay)
                    {
                        Debug.LogWarning($"We have {p} coming up soon");
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public int FixDayAvoidingOtherEvents(int predictedArrivalTurn)
    {
        while (true)
        {
            bool occupiedDay = false;
            foreach (EventPrediction p in nextPredictionsList)
            {
                if (p.PredictedArrivalTurn == predictedArrivalTurn)
                {
                    occupiedDay = true;
                    break;
                }
            }

            if (occupiedDay == false)
            {
                break;
            }
            predictedArrivalTurn += 1;
        }

        return predictedArrivalTurn;
    }

}
