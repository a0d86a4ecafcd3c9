/*
 * Models one forecast event: its countdown to arrival, its nature and class, an optional concrete
 * EventDefinition, its link to an earlier prediction and its outcome. Persisted values live in
 * saveData, and the properties read and write through it. After loading, only the object reference
 * to the chained prediction has to be rebuilt from its UID, which InitPostLoad does. Vision range,
 * preventability, mortal status, display names and icons are derived on demand from game state,
 * config flags and SpritesHandler.
 */
using System;
using Cat;
using UnityEngine;
using Debug = UnityEngine.Debug;

[Serializable]
public class EventPrediction
{
    public EventClass eventClass;
    public EventDefinition Event;

    public EventLogic EventLogic;

    /// <summary>
    /// Runtime-only reference; the save data holds only the UID and the depth that the
    /// ChainedFromPrediction setter derives from it.
    /// </summary>
    private EventPrediction _chainedFromPrediction;
    public ScaleDefinition RndScaleDef;
    /// <summary>
    /// A single static factory, so every UID handed out by RegisterUID comes from the same sequence
    /// across instances.
    /// </summary>
    public static UIDFactory UIDs = new UIDFactory();

    public PredictionSaveData saveData = new PredictionSaveData();


    private static bool CIRCUMSTANTIAL_GENERATE_LUCKY_EVENTS = true;

    #region Save

    public ISaveData SaveData
    {
        get { return saveData; }
    }

    public void InitPostLoad()
    {
        // Needs the earlier prediction to be findable through EventController by chainedFromUID.
        // Assigning through the property also recomputes ChainDepth from that prediction.
        ChainedFromPrediction = EventController.Instance.GetPredictionByUID(saveData.chainedFromUID);
    }

    #endregion SAVE

    #region ENCAPSULATION

    #region CLASS FIELDS

    public int turnsBeforeArrival
    {
        get { return saveData.turnsBeforeArrival; }
        set { saveData.turnsBeforeArrival = value; }
    }

    public void RegisterUID() { saveData.UID = UIDs.Get(); }

    public EventNature nature
    {
        get { return saveData.nature; }
        set { saveData.nature = value; }
    }

    public EventNature IncomingNature
    {
        // While incoming, a lucky event reports Risk, so every nature-based name and icon below
        // shows Risk for it.
        get { return IsLucky() ? EventNature.Risk : nature; }
    }

    public bool apocaliptic
    {
        get { return saveData.apocaliptic; }
        set { saveData.apocaliptic = value; }
    }

    public EventPrediction ChainedFromPrediction
    {
        get { return _chainedFromPrediction; }
        set
        {
            // Depth counts links back to the root: a prediction chained from one of depth 1 gets
            // depth 2. Clearing the link resets both the UID and the depth to 0.
            _chainedFromPrediction = value;
            if (_chainedFromPrediction != null)
            {
                saveData.chainedFromUID = _chainedFromPrediction.saveData.UID;
                saveData.ChainDepth = _chainedFromPrediction.saveData.ChainDepth+1;
            }
            else
            {
                saveData.chainedFromUID = 0;
                saveData.ChainDepth = 0;    
            }
            
        }
    }

    public bool cannotChain
    {
        get { return saveData.cannotChain; }
        set { saveData.cannotChain = value; }
    }


    public ScaleDefinition ScaleDef
    {
        get
        {
            // An "any"-class prediction inherits its scale recursively along the chain. Only a
            // root with no source falls back to a random gameplay scale, stored in RndScaleDef so
            // later reads return the same scale.
            if (eventClass.isAny)
            {
                if (ChainedFromPrediction == null)
                {
                    if (RndScaleDef != null) return RndScaleDef;
                    
                    var definition = RandomUtilities.ChooseOne(Game.I.scalesHandler.GameplayScales);
                    Debug.LogWarning("ANY prediction without a 'from': we randomly choose domain " + definition.name);
                    RndScaleDef = definition;
                    return definition;
                }

                return ChainedFromPrediction.ScaleDef;
            }

            return eventClass.scale;
        }
    }


    public int dayOfArrival
    {
        get { return saveData.dayOfArrival; }
        set { saveData.dayOfArrival = value; }
    }

    #endregion CLASS FIELDS

    public int PredictedArrivalTurn
    {
        // Once passed, the recorded arrival day is used; before that, day 10 with 3 turns left
        // gives 13.
        get { return IsPassed() ? DayOfArrival : Game.CurrentDay + turnsBeforeArrival; }
    }

    public bool GetArrivesInVisionRangePlusDelta()
    {
        // Same test as ArrivesInVisionRange but with a configurable margin and no shown flag. With
        // 5 turns left, 3 vision turns and a threshold of 2, 5 - 3 = 2 passes here but not yet in
        // ArrivesInVisionRange.
        return NotYetArrived &&
               (turnsBeforeArrival - VisionPredictionTurns) <= GConfig.I.ThresholdForRndPredictions;
    }

    public bool ArrivesInVisionRange
    {
        // A prediction marked shown stays in range until it arrives, even if its vision turns
        // would exclude it.
        get { return NotYetArrived && ((turnsBeforeArrival - VisionPredictionTurns) <= 0 || saveData.shown); }
    }

    public int VisionPredictionTurns
    {
        get { return saveData.visionTurns; }
    }

    /// <summary>
    /// Suggested vision window by type; the range checks use the stored saveData.visionTurns
    /// instead.
    /// </summary>
    public int DefaultVisionPredictionTurns
    {
        get
        {
            if (Boss)
                return GConfig.BossPredictionTurns;

            if (EventController.SEPARATE_OMENS)
            {
                if (IncomingNature == EventNature.None)
                    return GConfig.OmenPredictionTurns;
            }

            return GConfig.PredictionTurns;
        }
    }

    #endregion ENCAPSULATION

    public EventPrediction(EventPrediction other)
    {
        // Copies only the fields that define the forecast. UID, chain link, destiny, outcome and
        // the rest of saveData start from a fresh PredictionSaveData.
        turnsBeforeArrival = other.turnsBeforeArrival;
        eventClass = other.eventClass;
        Event = other.Event;
        nature = other.nature;
        apocaliptic = other.apocaliptic;
        // prediction type shouldn't be changed by the caller,
        // because if the other is satellite, then we are also satellite and we need it to be the same to allow stuff below
        saveData.predType = other.saveData.predType;
    }

    public EventPrediction(int turnsBeforeArrival, EventDefinition _event, PredictionType predType)
    {
        this.turnsBeforeArrival = turnsBeforeArrival;
        // Class and nature are taken from the definition, so this prediction also knows its exact
        // event.
        this.eventClass = _event.GetMainClass();
        Event = _event;
        nature = _event.Nature;
        saveData.predType = predType;
    }

    public EventPrediction(int turnsBeforeArrival, EventClass eventClass, EventNature eventNature, PredictionType predType)
    {
        // Without a definition, PredictedAlsoTheEvent is false, and names, nature checks and
        // preventability fall back to the class and the stored nature.
        this.turnsBeforeArrival = turnsBeforeArrival;
        this.eventClass = eventClass;
        nature = eventNature;
        Event = null; //satellite have no def, they are choiced
        saveData.predType = predType;
    }

    public EventPrediction()
    {
    }

    //Arithmetic methods
    public void Countdown()
    {
        turnsBeforeArrival--;
    }

    public bool ShouldTrigger()
    {
        // Matches only at exactly zero; a count that has gone below zero never triggers.
        return turnsBeforeArrival == 0;
    }

    #region GET FROM EVENT DEF

    //CHECKS
    public bool PredictedAlsoTheEvent()
    {
        return ObjectUtils.NotNull(Event);
    }

    public bool IsLucky()
    {
        return ObjectUtils.NotNull(Event) && Event.IsLucky();
    }

    public int DayOfArrival
    {
        get { return dayOfArrival; }
    }


    //Graphic
    public string IncomingVisionTypeName
    {
        get
        {
            if (Mortal)
                return "mortal";

            return IncomingVisionTypeNameNoMortal;
        }
    }
    
    // this is the same as before mortals
    public string IncomingVisionTypeNameNoMortal
    {
        get
        {
            // Checks run in priority order. An ApocalypticMini boss returns "apoc_mini" before any
            // boss rule, and a boss under the Santa elder returns "christmas" even when its nature
            // is apocalyptic.
            if (PredictionType == PredictionType.ApocalypticMini)
                return "apoc_mini";

            if (Boss)
            {
                if (Game.ElderH.IsCurrent(ElderID.Santa))
                    return "christmas";
            }

            if (IncomingNature == EventNature.Apocalyptic)
                return "apoc_event";

            if (Boss)
                return "boss";

            if (PredictionType == PredictionType.Circumstantial)
                return "circumstantial";

            // risk based incoming has never a proper icon. 
            if (PredictionType == PredictionType.RiskBased)
                return "nature_risk_incoming";
            
            //NO ONE SHOULD BE NATURE NONE AT THIS POINT . ACTUALLY WE USE ONLY RISK BASED INCOMING FOR HIDING NATURE

            if (IsPassed() && IsLucky())
                return "lucky";

            // Fallback key built from the incoming nature; an unpassed lucky event reads as Risk
            // and yields "nature_risk".
            return "nature_" + IncomingNature.ToString().ToLower();
        }
    }

    public Sprite IncomingVisionIcon
    {
        get { return SpritesHandler.Instance.GetGeneralIcon(IncomingVisionTypeName); }
    }

    public Sprite IncomingVisionIcon2x
    {
        get { return SpritesHandler.Instance.GetGeneralIcon(IncomingVisionTypeName + "_2x"); }
    }


    public Sprite ArrivedIcon2x()
    {
        // After arrival, lucky events and events of nature None use the nature icon. Risk events
        // show their duration icon, and the rest reuse the incoming icon. ArrivedIcon follows the
        // same order without the "_2x" suffix.
        if (IsLucky())
        {
            return SpritesHandler.Instance.GetGeneralIcon("nature_" + IncomingNature.ToString().ToLower() + "_2x");
        }

        // NO ONE SHOULD BE NATURE NONE AT THIS POINT . ACTUALLY WE USE RISK BASED INCOMING FOR HIDING NATURE
        if (IncomingNature == EventNature.None)
        {
            return SpritesHandler.Instance.GetGeneralIcon("nature_" + IncomingNature.ToString().ToLower() + "_2x");
        }

        if (IsRisk())
        {
            return DurationIcon2x;
        }

        return IncomingVisionIcon2x;
    }

    public Sprite ArrivedIcon()
    {
        if (IsLucky())
        {
            return SpritesHandler.Instance.GetGeneralIcon("nature_" + IncomingNature.ToString().ToLower());
        }

        // NO ONE SHOULD BE NATURE NONE AT THIS POINT . ACTUALLY WE USE RISK BASED INCOMING FOR HIDING NATURE
        if (IncomingNature == EventNature.None)
        {
            return SpritesHandler.Instance.GetGeneralIcon("nature_" + IncomingNature.ToString().ToLower());
        }

        if (IsRisk())
        {
            return DurationIcon;
        }

        return IncomingVisionIcon;
    }

    public bool Continuous
    {
        get { return EventDefinition.IsContinuous(Duration); }
    }

    public EventDuration Duration
    {
        get
        {
            // A prediction without a definition logs an error and reports Instant.
            if (Event == null)
            {
                Debug.LogError("Prediction " + GetAvailableName() +
                               " has NO event, cannot determine duration!");
                return EventDuration.Instant;
            }

            var eventDuration = Event.Duration;

            //IF CHOICE, DETERMINED ON LOGIC
            if (Event.isChoice)
            {
                if (IsLucky())
                    return EventDuration.InstantGood;

                if (!HasChosenChoice())
                    return EventDuration.Instant;

                var eventLogicPrefab = EventController.LoadEventLogicPrefab(Event);
                var eL = eventLogicPrefab.GetComponent<EventLogic>();
                var chosenChoice = eL.GetChoice(saveData.choicePath);
                eventDuration = chosenChoice.Duration;
            }

            return eventDuration;
        }
    }

    private bool HasChosenChoice()
    {
        return !string.IsNullOrEmpty(saveData.choicePath);
    }

    public Sprite DurationIcon
    {
        get { return SpritesHandler.Instance.GetIcon(Duration); }
    }

    public Sprite DurationIcon2x
    {
        get { return SpritesHandler.Instance.GetIcon(Duration, "_2x"); }
    }

    public float TurnsDuration
    {
        get
        {
            // While the event is active, the full LastingTurns is returned. Otherwise it is
            // LastingTurns minus saveData.remainingTurns, which AssignLogic copies from the logic:
            // 5 - 2 = 3. Event must be set.
            if (Game.I.eventController.IsInActiveEvents(Event))
            {
                return Event.LastingTurns;
            }
            else
            {
                return Event.LastingTurns - saveData.remainingTurns;
            }
        }
    }

    #endregion GET FROM EVENT DEF

    #region DESTINY

    public void InitDestiny()
    {
        // A destiny starts undefined until DefineDestiny is called; IsUndefinedDestiny and
        // IsDefinedDestiny split destinies by that flag.
        Destiny = true;
        DestinyDefined = false;
    }

    public void DefineDestiny()
    {
        DestinyDefined = true;
    }

    public bool Destiny
    {
        get { return saveData.destiny; }
        set { saveData.destiny = value; }
    }

    public bool DestinyDefined
    {
        get { return saveData.DestinyDefined; }
        set { saveData.DestinyDefined = value; }
    } 

    public bool IsUndefinedDestiny
    {
        get { return Destiny && !DestinyDefined; }
    }

    public bool IsDefinedDestiny
    {
        get { return Destiny && DestinyDefined; }
    }

    #endregion DESTINY

    public bool NotYetArrived
    {
        get { return turnsBeforeArrival > 0; }
    }

    public bool Boss => PredictionType == PredictionType.Boss;

    public bool IsDeterministic
    {
        get
        {
            // Any one of these suffices: the global flag, the boss flag for a boss, or the
            // apocaliptic flag.
            if (PredictionBattleHandler.ALL_EVENTS_DETERMINISTIC) return true;
            if (Boss && PredictionBattleHandler.BOSS_IS_DETERMINISTIC) return true;
            if (apocaliptic) return true;


            return false;
        }
    }

    public PredictionType PredictionType
    {
        get { return saveData.predType; }
    }

    public bool IsArrivingSoon(int daysDelta)
    {
        // Completed predictions are never soon, and any prediction currently listed in the UI
        // always is, whatever its day.
        if (Completed)
        {
            return false;
        }

        foreach (var uiPrediction in Game.I.uiPredictionList.UIPredictions)
        {
            if (uiPrediction.EventPrediction == this)
            {
                return true;
            }
        }

        // Arrival days before today are excluded. The rest count when earlier than today + vision
        // turns + 1 + daysDelta: on day 10 with 3 vision turns and daysDelta 0, days 10 to 13
        // count and day 14 does not.
        if (PredictedArrivalTurn < Game.CurrentDay)
        {
            // either arrived or ruled out
            return false;
        }

        // instead of using the turnsBeforeArrival variable, we use the actual day.
        // because at the end turn, we move the prediction and this method return false, 
        // giving us a false positive
        return PredictedArrivalTurn < Game.CurrentDay + VisionPredictionTurns + 1 + daysDelta;
    }

    public bool IsMinor
    {
        get { return saveData.predType == PredictionType.Minor; }
    }

    public string GetAvailableName()
    {
        if (!PredictedAlsoTheEvent() && ObjectUtils.IsNull(eventClass)) return "NOT_SET";
        return !PredictedAlsoTheEvent() ? (eventClass.name) : Event.name;
    }

    public string GetAvailablePrettyName()
    {
        if (!PredictedAlsoTheEvent() && ObjectUtils.IsNull(eventClass)) return "NOT_SET";
        return !PredictedAlsoTheEvent() ? eventClass.PrettyName : Event.GetPrettyName();
    }

    public void RegisterArrivalDay()
    {
        // Stores the next day; called on day 10 it records 11, which PredictedArrivalTurn reports
        // once the prediction is passed.
        dayOfArrival = Game.CurrentDay + 1;
    }

    public void SetPassed()
    {
        saveData.passed = true;
    }

    public bool IsPassed()
    {
        return saveData.passed;
    }

    public bool Completed
    {
        get { return saveData.completed; }
    }

    public void SetFulfilled()
    {
        saveData.completed = true;
        saveData.fulfilled = true;
    }

    public void SetPrevented()
    {
        saveData.completed = true;
        saveData.fulfilled = false;
    }

    /// <summary>
    /// True whenever fulfilled is unset, including predictions not yet completed; check Completed
    /// to tell prevented from pending.
    /// </summary>
    public bool WasCompletelyPrevented()
    {
        return !saveData.fulfilled;
    }

    public bool WasFulfilled()
    {
        return saveData.fulfilled;
    }

    public override string ToString()
    {
        return (Event != null ? Event.name : eventClass.name + "(??? - )") +
               $"({turnsBeforeArrival} days left, at day {PredictedArrivalTurn})";
    }
    

    public bool IsTodayInstance()
    {
        // A prediction at zero turns still counts as today's until it is marked fulfilled.
        return turnsBeforeArrival == 0 && !WasFulfilled();
    }


    private bool IsRisk()
    {
        // These checks prefer the event definition when known and otherwise use the stored nature;
        // IsApocalyptic uses the stored apocaliptic flag instead.
        return !PredictedAlsoTheEvent() ? EventDefinition.IsNatureRisk(nature) : Event.IsRisk();
    }

    private bool IsWeather()
    {
        return !PredictedAlsoTheEvent() ? EventDefinition.IsNatureWeather(nature) : Event.IsWeather();
    }

    private bool IsToBe()
    {
        return !PredictedAlsoTheEvent() ? EventDefinition.IsNatureToBe(nature) : Event.Nature == EventNature.ToBe;
    }

    private bool IsApocalyptic()
    {
        return PredictedAlsoTheEvent() ? (Event.Severity == EventSeverity.apocalyptic) : apocaliptic;
    }


    public bool IsPreventableWithoutGoodOutcome()
    {
        // While this static flag is true, every prediction returns false here; otherwise only
        // circumstantial ones return true.
        if (CIRCUMSTANTIAL_GENERATE_LUCKY_EVENTS)
            return false;
        
        if (PredictionType == PredictionType.Circumstantial)
        {
            return true;
        }

        return false;
    }

    public bool IsPreventable()
    {
        // Order matters. The global config wins, and a known definition decides by itself.
        // Apocalyptic predictions are then preventable, and bosses under the elder with ID 12 are
        // not. The rest are preventable only with a weather, risk, lucky or to-be nature.
        if (GConfig.I.AllEventsArePreventable)
            return true;

        if (PredictedAlsoTheEvent())
            return Event.IsPreventable;

        if (IsApocalyptic())
        {
            return true;
        }


        if (Boss && Game.I.elderDefinitionHandler.GetCurrentElderDefinition().ID == 12)
        {
            return false;
        }


        return IsWeather() || IsRisk() || IsLucky() || IsToBe();
    }

    public bool AwakesScale(ScaleDefinition scale)
    {
        // With the sleep flag on, unpreventable predictions never wake a scale; otherwise matching
        // scale IDs suffice, which for "any" classes may resolve a random scale through ScaleDef.
        if (EventController.SCALES_SLEEP_ON_UNPREVENTABLE)
        {
            if(IsPreventable() == false) 
                return false;
        }

        return ScaleDef.ID == scale.ID;
    }

    public bool ShouldBattle()
    {
        // Event must be set, since it is read directly after the config check.
        if (TConfig.I.SkipScaleBattleUI)
            return false;
        
        if (Event.IsSeason())
            return false;

        if (!Event.IsPreventable)
            return false;

        var anyEvent = eventClass.isAny;

        return true;
    }

    public void AssignLogic(EventLogic eLogic)
    {
        // A null logic is logged and ignored, leaving remainingTurns and EventLogic unchanged.
        if (eLogic == null)
        {
            Cat.Debug.LogError("Cannot assign eLogic to event prediction. Skipping");
            return;
        }
        saveData.remainingTurns = eLogic.GetRemainingTurns();
        EventLogic = eLogic;
        // The link goes both ways, so the logic can reach this prediction.
        eLogic.Prediction = this;
    }


    #region HALLOWEEN

    public bool Mortal
    {
        get
        {
            // A definition forced mortal is always mortal; otherwise the type, nature and
            // preventability exclusions come before any strength test.
            if (PredictedAlsoTheEvent() && Event.ForcedMortal)
                return true;

            if (PredictionType == PredictionType.ApocalypticMini)
                return false;

            if (PredictionType == PredictionType.Apocalyptic)
                return false;

            if (PredictionType == PredictionType.Minor)
                return false;


            if (IncomingNature == EventNature.None)
                return false;

            if (!IsPreventable())
                return false;

            // A non-boss prediction needs a chain depth of at least 3 to become mortal; bosses
            // skip this check.
            if (!Boss && saveData.ChainDepth <= 2)
                return false;

            // After passing, the stored arrival strength is used; before that, the live threat on
            // the scale including the boss.
            int strength = IsPassed() ? saveData.ArrivalStrength : Game.I.scalesHandler.ThreatWithBoss(ScaleDef); 
            if (strength >= Config.MAX_SCALE_VALUE)
            {
                return true;
            }

            if (Game.I.scalesHandler.GetTotGemValue(ScaleDef) >= EventDefinition.MAX_DANGER_THRESHOLD)
            {
                return true;
            }


            return false;
        }
    }

    public int ShownLevel
    {
        get
        {
            int value;
            if (PredictedAlsoTheEvent() && Event.ShowSingleLevel)
            {
                // The level is capped by the definition's min or max level and floored at 1. With
                // ShowSingleLevel, MinLevel 2 and ArrivalStrength 4 it shows 2, and a strength of
                // 0 shows 1.
                value = Mathf.Min(Event.MinLevel, saveData.ArrivalStrength);
            }
            else if (PredictedAlsoTheEvent())
            {
                value = Mathf.Min(Event.MaxLevel, saveData.ArrivalStrength);
            }
            else
            {
                value = saveData.ArrivalStrength;
            }

            return Mathf.Max(1, value);
        }
    }

    #endregion HALLOWEEN
}
