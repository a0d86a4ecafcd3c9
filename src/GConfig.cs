/*
 * Holds the game's inspector-tuned settings on one Unity component: store and feature switches,
 * map generation, event pacing, UI timing, pip movement, audio and build flags. Other code reaches
 * it through the static GConfig.I, which Define fills once by finding the GConfig in the loaded
 * scene. Many getters mix these serialized fields with player options from PConfig.I, with
 * OConfig.Instance and TConfig.I, and with live state from YearController and Game, so they only
 * work once those objects exist. A chain of getters derives first-season length, destiny spacing,
 * vision, event and prediction start turns from the second season period. GetGameVar turns a
 * GameVar key into trimmed text from that same state.
 */
using Homebrew;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Newtonsoft.Json.Linq;
using System;
using Unity.Services.Analytics;


public class GConfig : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every GConfig and persists across scene loads; Unity does not
    /// serialize statics, so the inspector never shows or sets it. It starts holding only
    /// GameExpansion.BASE.
    /// </summary>
    public static List<GameExpansion> loadedExpansions = new List<GameExpansion> { GameExpansion.BASE };

    #region Stores
    /// <summary>
    /// Public fields below are serialized by Unity, so the value saved on the scene's GConfig
    /// component wins over the initializer here; editing a default in code does not change an
    /// existing scene. Fields with no initializer start as false, zero or null unless set in the
    /// inspector.
    /// </summary>
    [Header("Stores")]
    public bool enableSteam = true;
    /// <summary>
    /// Read by IsSteamEnabled: inside the editor Steam stays off unless this is set, whatever
    /// enableSteam says; in a player build only enableSteam counts.
    /// </summary>
    public bool enableSteamInEditor;
    #endregion
    #region Systems
    /// <summary>
    /// Foldout comes from the Homebrew namespace and Header from Unity; both only arrange the
    /// inspector view and leave runtime values alone.
    /// </summary>
    [Foldout("Systems", true)]
    [Header("Systems")]
    public bool enableLoading = true;           // if False, saving is enabled
    public bool enableStatistics = true;        // if False, statitics are turned off
    /// <summary>
    /// EnableAchievements also requires demoEnabled to be false, so a demo reports achievements off
    /// through that property even when this is true.
    /// </summary>
    public bool enableAchievements = true;      // if False, achievements are turned off
    /// <summary>
    /// EnableHighscores ANDs this with !demoEnabled, so demo builds never report highscores as
    /// enabled through that property.
    /// </summary>
    public bool enableHighscores = true;             // if False, highscores are turned off
    #endregion
    #region Features
    [Header("Features")]
    public bool enableResearch = true;          // features to turn on or off
    public bool enablePredictions = true;       // features to turn on or off
    public bool enableEvents = true;            // features to turn on or off
    public bool enableApocalypse = true;        // features to turn on or off
    public bool enableExpeditions = true;       // features to turn on or off
    /// <summary>
    /// EnableElders combines this with MechanicsHandler's unlock check for "Elders"; &amp;&amp;
    /// short-circuits, so the handler singleton is only queried when this is true.
    /// </summary>
    public bool enableElders = true;            // features to turn on or off
    public bool enableAgepedia = true;
    public bool enableTutorial = true;          // features to turn on or off
    public bool enableHints = true;             // features to turn on or off
    public bool enableAutoBugReport = true;     // features to turn on or off
    public bool enableErrorLogging = true;      // features to turn on or off
    public bool enableEasyDifficulty = true;    // features to turn on or off
    public bool enableScreenshots = true;       // features to turn on or off
    public bool enableGraphs = true;            // features to turn on or off
    public bool enableRecaps = true;            // features to turn on or off
    public bool enableDynamicDetailsUI = true;  // features to turn on or off
    public bool enableStartPipTraits = true;    // features to turn on or off
    public bool enableContentUnlocks;
    public bool enableBossGoodChoice;
    public bool enableDeadGameplay;
    public bool enableMechanicsUnlock;
    public bool enableTutorialInGame;
    public bool enableNarrations;
    public bool enableScreenshotKeys;
    public bool enableHistorySaving;
    public bool enableHistorySending;
    public bool enableIntroTexts;
    public bool enableDailyUnlock;
    /// <summary>
    /// Read by TierCutoff: true raises the cutoff from 14 to 20.
    /// </summary>
    public bool enableNobles;
    public bool enableManualUnlocks;
    public bool enableMultipleProfiles;
    #endregion
    #region Gameplay - Frames
    [Foldout("Gameplay - Frames", true)]
    [Header("Gameplay - Frames")]
    public float FrameRate = 30;        // the frame rate of the game  
    #endregion
    #region Gameplay - Saving
    [Foldout("Gameplay - Saving", true)]
    [Header("Gameplay - Saving")]
    public bool autoSaveAtQuit = true;      // normally True, but false for tutorial and debugging
    public bool useEncryption = true;
    public bool useCloudSaves = true;
    public bool autoSaveEachTurn;
    public bool deleteSaveWhenLoading;
    #endregion
    #region Gameplay - In-game
    public bool quitAtAnyTime = true;
    /// <summary>
    /// No initializer: stays null until an ElderDefinition asset is assigned in the inspector.
    /// </summary>
    public ElderDefinition defaultElderDefinition;
    #endregion
    #region Gameplay - Map
    [Foldout("Gameplay - Map", true)]
    [Header("Gameplay - Map")]
    public bool useMoreVariedSeed;

    public TerrainDefinition baseTerrainDef;
    public float terrainRndOffset;
    public int terrainAddedClumpSize;
    public MapNoiseLayer grassLayer;
    public MapNoiseLayer forestLayer;
    public MapNoiseLayer lakeLayer;
    public MapNoiseLayer mountainLayer;
    public MapNoiseLayer wetlandsLayer;
    public MapNoiseLayer highTerrainLayer;
    public MapNoiseLayer bountyLayer;
    public MapNoiseLayer[] bonusLayers;

    public bool replaceOuterWalkableWithForest = true;
    public int erodeCorners = 18;
    public bool createRandomClumps = true;

    public bool createRiver = true;
    public float riverChance = 0.5f;

    public bool dynamicOuterTerrains = true;
    public bool forcedOuterBorderTiles = true;
    public bool forcedOuterLands = true;        // whether to create lands at the outside of the map (near one border) or not
    public float outerLandsChance = 0.5f;
    public bool outerForceFirstRow = true;

    public bool checkEnoughTiles = true;        // whether to cancel continuing map creation based on number of tiles
    public float outStructureChance = 0.5f;

    [Header("Special Tiles Offsets")]
    public float copperOreOffset = 0.05f;
    public float ironOreOffset;
    public float goldOreOffset = -0.1f;

    public float undergroundWaterOffset;

    public float highlyFertileOffset = 0.1f;
    #endregion
    #region Gameplay - Score
    [Foldout("Gameplay - Score", true)]
    [Header("Gameplay - Score")]
    public HighscoreParams ScoreParams;
    #endregion
    #region Gameplay - Events
    [Foldout("Gameplay - Events", true)]
    [Header("Gameplay - Events")]
    public bool firstEventAlwaysHappens = true;
    /// <summary>
    /// TurnsBeforeEventsStart returns 0 when this is false, otherwise the private
    /// turnsBeforeEventsStart; TurnsBeforePredictionsStart subtracts PredictionTurns from that, so
    /// with this off and no tutorial showing predictions would start at 0 - 5 = -5.
    /// </summary>
    public bool delayAppearanceOfEvents = true;
    public bool randomizeThreatDelta;

    public bool RandomClassChances = false;

    public bool EnableExclusiveChains = false;
    public bool RevertToLowerScaleThreats = false;
    public bool FizzledEventsFallbackIntoRealEvents = true;
    public bool PreventedBecomesLucky = true;

    public bool LuckyEventChanceEnabled = false;
    public bool EnableAugurChoice = false;
    public bool EnableProphecyPowers = false;
    public bool EnableRNDPredictions = false;
    public bool EnableCircumstantialPredictions = false;
    public bool EnableRNDLuckyMinorPredictions = false;
    public int NSteeringVisions = 2;
    public float CircumstantialPredictionEmptyAt = 20;
    public float CircumstantialPredictionFullAt = 100;
    public int CircumstantialPredictionTurns = 3;
    /// <summary>
    /// 1 / 3f is float division, about 0.333; without the f suffix the integer expression would be
    /// 0.
    /// </summary>
    public float RNDLuckyMinorPredictionChance = 1 / 3f;

    public bool FallbackFlowsToWeathersOrRisks = true;
    public bool PreferEventsThatChainAtLowDepth = false;
    public bool AlwaysFateChainEvents = true;
    public bool AllowMinorBadEventsBasedOnStrength = false;
    public bool AllowMinorLuckyEventsBasedOnStrength = false;
    public bool ManualAttackValues = false;
    public bool SquareMinusOneAttackValues = false;
    public bool GeometricAttackValues = false;
    public bool SquareAttackValues = false;
    public bool AllEventsArePreventable = false;
    public bool DangerDefinesEventStrength = false;
    public bool EventStrengthCountsVillageSize = false;
    public EventChoiceFilters DefaultEventFilters;

    public int weatherEventsTurns = 10;
    public int weatherShortEventsTurns = 10;
    public int weatherEventsGraceTurns = 6;
    /// <summary>
    /// Also exposed as text through GetGameVar for the CONTINUOUS_DAYS key.
    /// </summary>
    public int continuousEventsTurns = 4;
    public int weatherHotnessChanceTurns = 3;

    public int eventCooldownZeroThreshold = 5;
    public int eventCooldownTurns = 8;
    public int eventHotnessTurns = 8;

    public bool VagueSelectionValues = true;
    public int ThresholdForRndPredictions = 3;
    public int MaxChainDepth = 3;
    public bool LimitChainDepth = false;
    public int ChainPredictionTurns_Risks = 3;
    public int ChainPredictionTurns_Flows = 3;
    public int ChainPredictionTurns_Flows2 = 3;      // ie: sun after no refugees
    public int ChainPredictionTurns_Weathers = 6;
    public int ChainPredictionTurns_Seasons = 6;
    public int NextNumber_DoomFlow = 3;
    public int NextNumber_SnowballFlow = 3;
    public int NextNumber_Weathers = 2;
    public int NextNumber_WeatherShorts = 1;
    public int NextNumber_Seasons = 3;
    public bool SteeringWhenDestinyArrives = true;
    public bool NextEventsChosenOnlyAtArrival = true;
    public bool SeasonsPredictedFromTheStart = false;

    [Header("Boss")]
    public bool LimitVisionToBoss = true;

    public float EventScoreDifficultyAdaptation;

    #endregion
    #region Gameplay - Unlocks
    public bool unlockAllEventsFromStart;
    public bool unlockPointsTiedToBalance = true;
    public int unlockProgressionAtCounter = 100;
    public bool unlockPointsTiedToEvents = true;
    public int unlockPointsPerEvent = 2;
    public int unlockPointsPerLucky = 3;
    #endregion
    #region Gameplay - Buildings
    [Foldout("Gameplay - Buildings", true)]
    [Header("Gameplay - Buildings")]
    public bool DisallowBuildingIfRequirementsAreNotMet = false;
    public bool inactiveBuildingsCountForTraits = false;
    public bool AbandonedBuildingsCountForTraits = true;
    public bool UnreachableBuildingsCountForTraits = true;
    public bool autoSpawnInitialWood = false;
    public bool autoSpawnInitialFood = false;
    public bool autoSpawnInitialAbandoned = false;
    public bool bonusesAreMultipliers = true;
    public bool keepBuildersOnTheJob = false;
    public bool keepTrainedOnTheJob = false;
    public bool autoReplant = false;
    public bool autoSwitchTask = false;
    public bool autoSwitchPlants = false;

    public int nStartDwellings = 1;

    public int nStartWood = 1;

    public int nStartAbandoned = 5;

    public bool autoSpawnInitialDwelling = true;

    public int minParametricBonus = 1;

    public int maxParametricBonus = 3;
    #region Buildings - Construction
    public bool pavementsConnectToCenter = false;
    public bool canPlanWithoutResources = true;
    public bool canBuildWithZeroOutput = false;
    public int MaxWorkersForWIP = 2;
    #endregion
    #region Gameplay - Buildings Menu
    [Header("Gameplay - Buildings - Menu")]
    public bool hideBuildingMenuWhenActingOnBuildings = false;
    #endregion
    #endregion
    #region Gameplay - Special States
    [Foldout("Gameplay - Special States", true)]
    [Header("Gameplay - Special States")]
    public bool allowMultipleSpecialStates = false;
    #endregion
    #region Visuals - Buildings
    [Header("Visuals - Buildings")]
    public int BuildingRndOffsetX = 0;
    public int BuildingRndOffsetY = 0;
    #endregion
    #region Gameplay - Research
    public bool randomizeAndHideResearch = false;
    public bool randomResearchChoices = false;
    [Foldout("Gameplay - Research", true)]
    [Header("Gameplay - Research")]
    public bool ShowUpgradesOnSameSlot = true;
    public int researchUpgradeAddedTier = 2;
    public float ResearchChoiceWait = 0.2f;
    public int ResearchChoicePulses = 5;

    /// <summary>
    /// [Serializable] lets Unity show and save TierBuildResource entries inside the
    /// tierBuildResources list in the inspector.
    /// </summary>
    [Serializable]
    public class TierBuildResource
    {
        public ResourceType resType;
        public int minTierIndex;
        public bool enabled;
    }
    public List<TierBuildResource> tierBuildResources;
    #endregion
    #region Pips - Food & Growth
    [Foldout("Pips", true)]
    [Header("Pips - Food & Growth")]
    public bool hungryPipsAreStunned = false;                       // do pips remain "stunned" for a whole year or just when they are about to die?
    public int pipsNeededForGrowth = 2;
    public bool foodNeededEqualsPipsInside;
    public bool foodSeparatedFromBuildings = true;
    public int foodTurns = 3;
    public bool newFoodMechanics;
    public bool easierScalesMechanics;
    public bool scalesLikeProducts;
    #endregion
    #region Gameplay - DEMO
    [Header("Gameplay - DEMO")]
    public int demoUnlockProgressionAtCounter;
    public int demoMaxResearchTier = 4;
    public int demoMaxUnlockMechanic = 8;
    /// <summary>
    /// Subtracted from the second season period's turns in FirstSeasonDays while demoEnabled is
    /// set, e.g. 60 - 12 = 48.
    /// </summary>
    public int demoReducedTurnsPerSeason = 12;
    public int demoMaxThreat = 5;
    public int demoTurnsEventRisk = 30;
    public int demoTurnsEventSeason = 40;
    /// <summary>
    /// Used as the first boss turn in demo by TurnsBeforeFirstBoss and returned as
    /// targetEndDemoDays.
    /// </summary>
    public int demoTurnsEventBoss = 50;
    public EventDefinition DemoBadBossEventManyPips;
    public EventDefinition DemoBadBossEventFewPips;
    public EventDefinition DemoGoodBossEvent;
    #endregion
    #region UI - Camera
    [Foldout("UI", true)]
    [Header("UI - Camera")]
    public bool pixelPerfectCamera = true;
    public float doubleWidthModifier = 1;
    public float doubleHeightModifier = 1;
    public float worldScaleOverThreshold = 2;
    public float canvasScaleOverThreshold = 1.5f;
    #endregion
    #region UI - Camera - Movement
    [Header("UI - Camera - Movement")]
    public float cameraMovementSpeed = 0.5f;

    public AnimationCurve cameraMoverCurve;
    #endregion
    #region UI - Camera - Zoom
    [Header("UI - Camera - Zoom")]
    public float zoomCameraAutomaticPeriod = 0.5f;
    public float zoomCameraManualPeriod = 0.25f;
    public float zoomMovementPeriod = 0.25f;
    public float zoomedInMovementPeriod = 0.25f;
    public int zoomRatio = 2;
    public int discreteZoomPhases = 1;
    public AnimationCurve zoomCurve;
    public AnimationCurve moveZoomCurve;
    public AnimationCurve zoomedInMoveCurve;

    public bool discreteZoom = false;
    public bool PanOutVertical = false;
    public bool PanOutHorizontal = false;
    public bool AllowFarZoom;
    #endregion
    #region UI - Camera - Panning
    [Header("UI - Camera - Panning")]
    public bool enablePanningButton = false;            // whether to show a button next to map for panning to current event
    public bool allowZoomAndPan = true;                 // whether the camera starts at initial screen zoom, or around the city as soon as the game starts
    public bool zoomAtCursor = true;                    // whether the zoom in and zoom out commands take the cursor into account
    public bool panningAtEdges = true;                  // whether the camera pans when the mouse touches the edge of the screen
    public float panningSpeed = 200;                   // the speed with which the camera pans when the mouse is touching the screen edges
    public float panningScreenThreshold = 0.2f;            // thickness of the area considered as the "edge of the screen" for panning purposes
    public int cameraZoomedLimitX = 6;                  // zoom limits for horizontal movement
    public int cameraZoomedLimitY = 5;                  // zoom limits for vertical movement
    #endregion
    #region UI - Curves
    public float buildingInfoUIOffset;
    public bool noBuildingViewerHiding;
    public bool ShowGrowthReminder = false;
    public bool ShowFoodReminder = false;
    public bool EnableUntrainInBuildings = false;
    public AnimationCurve messageAppearCurve;
    public AnimationCurve messageDisappearCurve;
    [Header("UI - Curves")]
    public AnimationCurve sineCurve;
    #endregion
    #region UI - Mouse
    [Header("UI - Mouse")]
    public float mouseMovementThreshold = 1f;                     // distance between last and current mouse position to determine if it has moved
    public float autoHidingAppearDelay = 0.1f;                   // time to wait until hovering is considered as a real input
    public float autoHidingDisappearDelay = 0.8f;                 // time to wait until menus disappear
    #endregion
    #region UI - Buildings feedback
    [Header("UI - Buildings feedback")]
    public bool showProductionsOnlyWhenHovering = true;
    public bool ShowImportantActionReminder = true;
    public bool ShowAutoDeactivationReminder = true;
    public bool ShowTrainingReminder = true;
    #endregion
    #region UI - Squash
    public SquashParams squashParams;
    #endregion
    #region UI - Floats
    [Header("UI - Floats")]
    public float manyFloatsSpawnDelay_default = 0.15f;                       // The time for many floats to spawn yielded immediately
    public float manyFloatsSpawnDelay_attackScales = 0.15f;                 // The time for many floats to spawn after the first
    public float floatTravelSpeed_PlayTurn = 1;
    public float floatTravelSpeed_StartTurn = 1;

    public VoidScalePopChoice voidScalePopChoice = VoidScalePopChoice.Elder;
    /// <summary>
    /// The voidScalePopChoice field above defaults to Elder; Unity shows this enum as a dropdown on
    /// that field.
    /// </summary>
    public enum VoidScalePopChoice
    {
        EventGUI,
        Random,
        Elder,
        Prediction,
    }
    #endregion
    #region UI - Time
    [Header("UI - Time")]
    public float uiColorPeriod = 0.25f;           // time interval between UI colors
    public float tremblePeriod = 1f;                  // time for an interval of tremble effect
    public float trembleWavePeriod = 0.1f;           // time for tremble effect to repeat animation
    public float floatPopPulsePeriod = 0.75f;           // the base period for pulses
    #endregion
    #region UI - Menus
    [Header("UI - Menus")]
    public float hidingMenuAppearPeriod = 0.25f;    // the period that hiding menus have to appear/disappear
    public float messagePanelAppearPeriod = 0.5f;   // the period that the message panel has to appear
    #endregion
    #region UI - Vision
    public float VisionStartTime = 2f;          // the time that we will spend on a vision
    public bool doStopTimeDuringEvent = true;         // whether to stop the vision time timer during the event sequence
    [Header("UI - Vision")]
    public bool ShowDestinyPredictions = false;
    #endregion
    #region UI - Intro
    [Header("UI - Intro")]
    public float introCameraSpeed = 0.25f;    // the speed at which the camera goes towards the boat
    public float introFromSeaToLogoDelay = 1f;
    #endregion
    #region UI - Misc
    public string DefaultElderName = "Matus";
    [Header("UI - Misc")]
    public float musicTrackMessagePeriod = 5;       // the time that each music track message lasts (should be equal to the fade in/fade out of the clip)
    public float temporaryCursorPeriod = 0.5f;
    #endregion
    #region UI - Text Animation
    [Header("UI - Text Animation")]
    public float AnimatedTextStartDelay = 0.2f;
    public float CommaCharSpeed = 0.1f;
    public float PunctuationCharSpeed = 0.1f;
    public float SeparatorCharSpeed = 0.6f;
    #endregion
    #region Cutscenes
    [Foldout("Cutscenes", true)]
    [Header("Cutscenes")]
    public bool showIntroCutscene = true;
    public bool showApocalypticVisionCutscene = true;
    public bool showPreMinibossCutscene = true;
    public bool showLosingGameCutscene = true;
    public bool showApocalypseIncomingCutscene = true;
    public bool showWinningGameCutscene = true;

    public float upDownPopUpSpeed = 0.5f;
    public float productionArrowSpeed = 1f;
    public float inOutProdWaitPopPeriod = 1f;
    #endregion
    #region UI - PassTurn
    [Header("UI - PassTurn")]
    public bool workersPassTurnConfirmation;
    public bool researchPassTurnConfirmation;
    public bool hungerPassTurnConfirmation;
    public float eventStartAfterNightTime;
    #endregion
    #region UI - Resources
    [Header("UI - Resources")]
    public bool spendOnCommit;
    public bool showZeroedResources;
    public bool showZeroedClassPools;
    public bool resPoolShowAverageGain;
    public bool resPoolShowNextTurnGain;
    #endregion
    #region Buildings - Time
    [Foldout("Buildings - Time", true)]
    [Header("Buildings - Time")]
    public AnimationCurve buildingStageCurve;
    #endregion
    #region Pips - Movement
    [Foldout("Pips - Movement", true)]
    [Header("Pips - Movement")]
    public int creatureWalkingSpeed = 8;
    public int creatureRunningSpeed = 32;
    public int creatureFastRunningSpeed = 96;
    /// <summary>
    /// creatureFlashRunningSpeed and creatureInstantRunningSpeed feed UltraFastRunSpeed, which
    /// returns the instant speed (6400 by default) when TConfig's FastPassTurn_RunSpeed is on,
    /// otherwise the flash speed (640).
    /// </summary>
    public int creatureFlashRunningSpeed = 640;
    public int creatureInstantRunningSpeed = 6400;
    public float pickablePositionRandomFactor = 1f;
    public int PipsAroundRadius = 20;
    [Header("Pips - Movement - Avoidance")]
    public bool PipsMayAbortMovements = false;
    public bool PipsWaitForMovementSpace = false;
    public bool PipsMoveOnViewGrid = false;
    public bool PipsMovingMinimum1Pixel = false;
    public bool PipsHoldingMultiplePixelsBeforeMoving = false;
    public bool PipsDiscretizeDirections = false;
    public bool PipsAvoidEachOther = true;
    public float Minim1PixelMovementThreshold = 0.001f;
    public float HoldingPixelMovementThreshold = 0.001f;
    public int nDirectionsForDiscretization = 8;
    #region Pips - Movement - Avoidance
    public int avoidCreatureIntersectionThreshold = 16;                   // the range in which creatures will obviously avoid each other
    public float avoidCreatureIntersectionDot = 0.95f;                    // the dot for pips to avoid each other (which is like a cone in front of them)
    public float movingTogetherIntersectionDot = 0.95f;                   // used to determine if groups marching together have intersections and shouldn't avoid each other
    public float intersectionAvoidanceAngle = 45f;             // the default angle that pips will use for diverting from the most direct route
    #endregion
    #endregion
    #region Pips - Work
    [Header("Pips - Work")]
    public int workDuration = 5;
    #endregion
    #region Animations - Time
    [Foldout("Animations - Time", true)]
    [Header("Animations - Time")]
    public int basicAnimationFps = 4;
    public int fastAnimationFps = 8;
    public int fastestAnimationFps = 8;
    #endregion
    #region Pips - Animation
    [Header("Pips - Animation")]
    public float meetingPipSpeakChance = 0.25f;            // chances for each creature to speak on meeting
    public float meetingElderSpeakChance = 0.5f;           // chances for each creature to speak on meeting
    public float workingPipSpeakChance = 0.1f;             // chances for each creature to speak on meeting
    public int maxCreaturesSpeakingAtOnce = 4;   // the number of creatures that can speak at once   
    public int maxCreaturesTalkingAtOnce = 4;     // the number of creatures that can walk around at once (excludes those that are working)

    public float scaleWeightForSpecialAnims = 0.5f; // the scale at which the special anims are played for pips with growth, populations or movements
    #endregion
    #region Gameplay - Timing - Day Phases
    [Foldout("Day", true)]
    [Header("Gameplay - Days & Game Flow")]
    public float startingSeasonPercent = 0.5f;
    /// <summary>
    /// DayOffsetForGameStart returns this outside demo and 0 in demo.
    /// </summary>
    public int ManualDayOffsetForGameStart = 5;
    /// <summary>
    /// Subtracted from DaysBetweenFirstDestinyEvents to give TurnsBeforeApocalypseVision: 20 - 5 =
    /// 15.
    /// </summary>
    public int TurnsOfFirstBootstrapAfterProphecy = 5;

    [Foldout("Timing", true)]
    [Header("Gameplay - Timing - Day Phases")]
    public float dayTurnTime = 0.2f;        // the time the game takes to go through all day phases
    public float afternoonTimeThreshold = 0.5f;
    public float nightTimeThreshold = 0.5f;
    public float midnightTimeThreshold = 0.85f;
    public float dawnTime = 0.25f;           // when the dawn phase starts
    #endregion
    #region Flow - Pip Animation & Sequence
    [Header("Pips - Timing")]
    public float pipPostMarkedAnimationWait = 1f;               // the time to wait before conitnuing the sequence for pip stats or events, allow them to assemble
    #endregion
    #region Flow - Boss Definitions
    /// <summary>
    /// Private sum TurnsBeforeApocalypseVision + PredictionTurns; the public TurnsBeforeEventsStart
    /// wraps it with the delayAppearanceOfEvents switch. With a 60-turn second season period, no
    /// demo and no speedup: 60 / 3 = 20, 20 - 5 = 15, plus 5 gives 20.
    /// </summary>
    int turnsBeforeEventsStart
    {
        get
        {
            return (TurnsBeforeApocalypseVision + PredictionTurns);
        }
    }
    #endregion
    #region Flow - End Game
    [Foldout("Flow - End Game", true)]
    [Header("Flow - End Game")]
    public float lostGameWaitTime_Highscore = 8;
    #endregion
    #region Apocalypse
    [Foldout("Apocalypse", true)]
    [Header("Gameplay - Apocalypse")]
    public int nApocalypseReasons = 1;
    #endregion
    #region Cutscene - Meeting with Elders
    #endregion
    #region Cutscene - Before and After Events
    #endregion












    #region Audio - SFX
    [Space(20)]
    [Foldout("Audio", true)]
    [Header("Audio - SFX")]
    public float floatPopPitchVariance = 0.1f;                   // a variance (up or down) of the sound pitch for each coin popped
    public float maxSfxVolume = 1f;
    public float sfxFadeTime = 2.5f;
    public bool sfxVoicesEnabled;
    #endregion
    #region Audio - Music
    [Header("Audio - Music")]
    public float maxMusicVolume = 1f;
    public int maxMusicLevelShown = 10;
    #endregion












    #region Media
    [Foldout("Misc", true)]
    [Header("Media")]
    public bool autoRecordGifAtPassTurn = true;
    #endregion
    #region Stats
    [Header("Stats")]
    public bool autoSendStatsAtEnd = true;
    public bool logStatistics;
    #endregion
    #region Offsets
    [Foldout("Offsets", true)]
    [Header("Building Offsets")]
    public Vector2 wipFrontPosition = new Vector2(12, -16);
    public Vector2 wipFrontSlotDelta = new Vector2(12, 0);
    public Vector2 waitFrontPosition = new Vector2(12, -12);
    public Vector2 waitFrontSlotDelta = new Vector2(12, 0);
    public Vector2 resStackPos;
    public Vector2 resStackPosDelta;
    public Vector2 midFrontPosition;
    public Vector2 midFrontSlotDelta;
    public Vector2[] wipWorkOffsets;
    #endregion
    #region Builds
    [Foldout("Builds", true)]
    [Header("Builds")]
    public bool buildOsx = true;
    public bool buildLinux = true;
    public bool buildWin64 = true;
    public bool buildWin64NoSteam = true;
    public bool buildWin64Demo = true;
    public bool buildOsxDemo = true;
    public bool buildLinuxDemo = true;
    #endregion

    #region Instance
    static Ref<GConfig> _Instance;
    public static GConfig I { get { return _Instance.reference; } }

    /// <summary>
    /// Looks up a GConfig only while none is stored, so later calls keep the first one found.
    /// FindObjectOfType searches loaded active objects and returns null when there is none, and
    /// that result is passed to Set as it is.
    /// </summary>
    public static void Define()
    {
        if (_Instance.isNull)
        {
            _Instance.Set(FindObjectOfType<GConfig>());
        }
    }

    /// <summary>
    /// Kept in step with the global Config.IN_TUTORIAL_ANY by the three methods below, which are
    /// the only writers shown.
    /// </summary>
    bool _isTutorialGame;
    public bool IsTutorialGame { get { return _isTutorialGame; } }
    #endregion

    #region Tutorial Game
    /// <summary>
    /// Raises both the local flag and the global Config.IN_TUTORIAL_ANY; none of these methods
    /// touches Config.IN_TUTORIAL_SCENE, which UseForcedEventSequence and turnsBeforeVisionsStart
    /// read instead.
    /// </summary>
    public void SetupForTutorialGame()
    {
        _isTutorialGame = true;
        Config.IN_TUTORIAL_ANY = true;
    }

    public void SetupForNormalGame()
    {
        _isTutorialGame = false;
        Config.IN_TUTORIAL_ANY = false;
    }

    /// <summary>
    /// Same writes as SetupForNormalGame: both tutorial flags cleared.
    /// </summary>
    public void StopTutorial()
    {
        _isTutorialGame = false;
        Config.IN_TUTORIAL_ANY = false;
    }
    #endregion

    #region Features with Console Commands
    public bool EnableAchievements { get { return enableAchievements && !demoEnabled; } }
    public bool EnableHighscores { get { return enableHighscores && !demoEnabled; } }
    /// <summary>
    /// Constant true, as is EnableControllerSupport below, so neither can be switched off from the
    /// inspector.
    /// </summary>
    public bool enablePicking { get { return true; } }
    public bool EnableElders { get { return enableElders && MonoSingleton<MechanicsHandler>.I.HasUnlocked("Elders", true); } }
    #endregion
    #region Controller Support
    public bool EnableControllerSupport { get { return true; } }
    #endregion

    #region Steam
    /// <summary>
    /// These only write fields at runtime; demoEnabled then changes achievements, highscores, the
    /// first boss turn, first season length and the start day offset.
    /// </summary>
    public void ResetForDemo()
    {
        demoEnabled = true;
    }

    public void ResetForNonDemo()
    {
        demoEnabled = false;
    }

    /// <summary>
    /// Overwrite enableSteam; IsSteamEnabled still returns false inside the editor unless
    /// enableSteamInEditor is set.
    /// </summary>
    public void ResetForBuild()
    {
        enableSteam = true;
    }

    public void ResetForNoSteam()
    {
        enableSteam = false;
    }

    #endregion

    #region Cutscenes
    public bool UsedForcedNarrativePath = true;
    #endregion

    #region Balance Computations
    /// <summary>
    /// 14 normally, 20 when enableNobles is on.
    /// </summary>
    public int TierCutoff
    {
        get
        {
            return enableNobles ? 20 : 14;
        }
    }
    #endregion


    #region Holidays
    public bool UseForcedHolidayVersion;
    public HolidayVersion ForcedHolidayVersion;
    /// <summary>
    /// Bounds for the Halloween check; built without a time part, so each is midnight at the start
    /// of its day and the rest of the end day falls outside the window.
    /// </summary>
    static DateTime startHalloween = new DateTime(2023, 10, 25);
    static DateTime endHalloween = new DateTime(2023, 11, 1);
    /// <summary>
    /// Checks in order: OConfig's allowHolidayChanges being false forces Base even over a forced
    /// version; then UseForcedHolidayVersion returns ForcedHolidayVersion; then the local clock
    /// DateTime.Now inside the inclusive bounds gives Halloween; anything else is Base.
    /// </summary>
    public HolidayVersion HolidayVersion
    {
        get
        {
            if (!OConfig.Instance.allowHolidayChanges) return HolidayVersion.Base;

            if (UseForcedHolidayVersion) return ForcedHolidayVersion;

            if (DateTime.Now >= startHalloween && DateTime.Now <= endHalloween) return HolidayVersion.Halloween;
            return HolidayVersion.Base;
        }
    }
    #endregion

    #region Special Builds
    public bool betaEnabled;
    /// <summary>
    /// Public and serialized, so it can be preset in the inspector or flipped at runtime by
    /// ResetForDemo and ResetForNonDemo.
    /// </summary>
    public bool demoEnabled;
    public bool influencerVersion;

    [Header("EA")]
    public bool eaEnabled = false;
    public int eaUnlockedUpToGroup = 0;
    #endregion

    #region Features with Options

    /// <summary>
    /// Inspector toggle first, then the player's PConfig option; both must be true for the feature
    /// to count as on.
    /// </summary>
    public bool EnabledResearch
    {
        get
        {
            if (!enableResearch) return false;
            return PConfig.I.ResearchEnabled.Get();
        }
    }
    public bool EnabledPredictions
    {
        get
        {
            if (!enablePredictions) return false;
            return PConfig.I.PredictionsEnabled.Get();
        }
    }
    /// <summary>
    /// Unlike its neighbours it has no inspector gate: the PConfig option alone decides.
    /// </summary>
    public bool ConsiderOptionalScaleChanges
    {
        get
        {
            return PConfig.I.ConsiderBonusScaleChanges.Get();
        }
    }

    public bool EnabledExpeditions
    {
        get
        {
            if (!enableExpeditions) return false;
            return PConfig.I.ExplorationEnabled.Get();
        }
    }
    public bool EnabledApocalypse
    {
        get
        {
            if (!enableApocalypse) return false;
            return PConfig.I.ApocalypseEnabled.Get();
        }
    }
    public bool EnabledEvents
    {
        get
        {
            if (!enableEvents) return false;
            return PConfig.I.EventsEnabled.Get();
        }
    }
    /// <summary>
    /// Application.isEditor is true whenever the code runs inside the Unity editor, play mode
    /// included.
    /// </summary>
    public bool IsSteamEnabled()
    {
        if (Application.isEditor && !enableSteamInEditor) return false;
        return enableSteam;
    }
    #endregion

    #region Computations
    /* FRAMES */
    public float frameTime { get { return 1 / FrameRate; } }
    /* EVENTS */
    public bool EventStrengthUsesOnlyBadGems { get { return false; } }             // event strength, differently from threat, considers only gem strength
    /// <summary>
    /// Follows the tutorial-scene flag, not IsTutorialGame or IN_TUTORIAL_ANY.
    /// </summary>
    public bool UseForcedEventSequence { get { return Config.IN_TUTORIAL_SCENE; } }
    #endregion

    #region Parameters
    /// <summary>
    /// These parameters forward PConfig values on every read with nothing stored here, so a change
    /// in PConfig shows up on the next access.
    /// </summary>
    public float EventClassHotnessBonus
    {
        get
        {
            return PConfig.I.EventClassHotnessBonus.Get();
        } 
    }
    public float EventClassHotnessMinimum
    {
        get
        {
            return PConfig.I.EventClassHotnessMinimum.Get();
        }
    }
    /// <summary>
    /// Read directly rather than through Get(), unlike the surrounding PConfig values.
    /// </summary>
    public float EventGoodChance
    {
        get
        {
            return PConfig.I.EventGoodChance;
        }
    }
    public float EventNatureWeight_Weather
    {
        get
        {
            return PConfig.I.EventNatureWeight_Weather.Get();
        }
    }
    public float EventNatureWeight_Risk
    {
        get
        {
            return PConfig.I.EventNatureWeight_Risk.Get();
        }
    }
    public float EventDecayDivisor
    {
        get
        {
            return PConfig.I.EventDecayDivisor.Get();
        }
    }
    #endregion

    /// <summary>
    /// Getter returning a fixed 3, so the inspector cannot change it.
    /// </summary>
    public int NBoons { get { return 3; } }

    /// <summary>
    /// Static and public, so one write changes PredictionTurns, DangerMultiplier and every turn
    /// value derived from them for all callers; as a static it is not serialized.
    /// </summary>
    public static int predictionTurns = 5;
    public static int OmenPredictionTurns = 6;

    #region Variable In-game Info

    #region Settings & Input
    #endregion
    #region Variables

    /// <summary>
    /// Maps a GameVar key to display text. Each case fills s; a null s is logged and replaced by an
    /// empty string, otherwise the text is trimmed. Keys without a case throw.
    /// </summary>
    internal string GetGameVar(GameVar varKey)
    {
        string s;
        switch (varKey)
        {
            case GameVar.CONTINUOUS_DAYS:
                s = continuousEventsTurns.ToString();
                break;
            case GameVar.START_EVENT_STRENGTH:
                s = 1.ToString();
                break;
            case GameVar.PREDICTION_DAYS:
                // Shows one fewer than PredictionTurns: with 5 the text is "4".
                s = (PredictionTurns - 1).ToString();
                break;
            case GameVar.POND_OUTPUT:
                s = 1.ToString();
                break;
            case GameVar.INITIAL_WOOD:
                // LINQ First throws InvalidOperationException when StartingResources has no entry
                // whose definition is named "Wood"; the Food case below behaves the same way.
                s = PConfig.I.StartingResources.Get().First(pair => pair.def.name == "Wood").number.ToString();
                break;
            case GameVar.INITIAL_FOOD:
                s = PConfig.I.StartingResources.Get().First(pair => pair.def.name == "Food").number.ToString();
                break;
            case GameVar.GAME_YEARS:
                s = TargetEndGameYear.ToString();
                break;
            case GameVar.BASE_SCIENCE:
                s = ResearchPointsBase.ToString();
                break;
            case GameVar.FULL_SHACK:
                // Looks up the dwelling definition by name, calls OutputResources(0, false) and
                // reports the max of element 0 of the result.
                s = Game.I.buildingsHandler.GetDefinitionByName("BasicDwell1").OutputResources(0, false)[0].max.ToString();
                break;
            case GameVar.TARGET_PIP_NAME:
                // Needs the latest start-sequence data with at least one actual target; otherwise
                // it logs an error and falls back to the placeholder "Some Pip".
                if (StartSequenceGeneralAnimation.StaticLatestData == null || StartSequenceGeneralAnimation.StaticLatestData.actualTargets.Count <= 0)
                {
                    Debug.LogError("Not enough targets");
                    s = "Some Pip";
                }
                else
                {
                    s = (StartSequenceGeneralAnimation.StaticLatestData.actualTargets[0] as Creature).OwnName(false);
                }
                break;
            case GameVar.TARGET_PIP_JOB:
                if (StartSequenceGeneralAnimation.StaticLatestData == null || StartSequenceGeneralAnimation.StaticLatestData.actualTargets.Count <= 0)
                {
                    Debug.LogError("Not enough targets");
                    s = "Some Pip";
                }
                else
                {
                    // The ?. operator makes s null when the target has no jobDefinition, which the
                    // null check after the switch turns into an empty string.
                    s = (StartSequenceGeneralAnimation.StaticLatestData.actualTargets[0] as Pipo).jobDefinition?.GetPrettyName(false);
                }
                break;
            case GameVar.PIP1:
                // PIP1 needs at least one selected creature and PIP2 at least two (hence its Count
                // <= 1 check), reading indices 0 and 1.
                if (StartSequenceGeneralAnimation.StaticLatestData == null || StartSequenceGeneralAnimation.StaticLatestData.selectedCreatures.Count <= 0)
                {
                    Debug.LogError("Not enough creatures");
                    s = "Some Pip";
                }
                else
                {
                    s = StartSequenceGeneralAnimation.StaticLatestData.selectedCreatures[0].OwnName(false);
                }
                break;
            case GameVar.PIP2:
                if (StartSequenceGeneralAnimation.StaticLatestData == null || StartSequenceGeneralAnimation.StaticLatestData.selectedCreatures.Count <= 1)
                {
                    Debug.LogError("Not enough creatures");
                    s = "Some Pip";
                }
                else
                {
                    s = StartSequenceGeneralAnimation.StaticLatestData.selectedCreatures[1].OwnName(false);
                }
                break;
            default:
                // Keys with no case throw instead of returning text, so adding a GameVar value
                // requires a case here.
                throw new Exception($"Var Key {varKey} not found!");
        }
        if (s == null)
        {
            Debug.LogError("NULL parameter, return nothing");
            return "";
        }
        return s.Trim();
    }

    /* BOSS */
    public int BossStrengthMod { get { return 1; } }
    /// <summary>
    /// Demo uses the fixed demoTurnsEventBoss (50 by default); otherwise the first boss comes after
    /// FirstSeasonDays turns.
    /// </summary>
    public int TurnsBeforeFirstBoss
    {
        get
        {
            return demoEnabled ? demoTurnsEventBoss : FirstSeasonDays;
        }
    }
    public int TurnsBeforeEventsStart
    {
        get
        {
            return (!delayAppearanceOfEvents) ? 0 : turnsBeforeEventsStart;
        }
    }
    /// <summary>
    /// While the tutorial controller is showing, its own turnsBeforePredictionsStart wins;
    /// otherwise predictions start PredictionTurns before events, 20 - 5 = 15 with a 60-turn second
    /// season period.
    /// </summary>
    public int TurnsBeforePredictionsStart
    {
        get
        {
            return Game.I.tutorialController.IsCurrentlyShowing() ? Game.I.tutorialController.turnsBeforePredictionsStart : (TurnsBeforeEventsStart - PredictionTurns);
        }
    }
    /// <summary>
    /// 0 in the tutorial scene so visions may start at once; otherwise equals
    /// TurnsBeforeApocalypseVision.
    /// </summary>
    public int turnsBeforeVisionsStart
    {
        get
        {
            return Config.IN_TUTORIAL_SCENE ? 0 : TurnsBeforeApocalypseVision;
        }
    }
    public static int PredictionTurns
    {
        get
        {
            return predictionTurns;
        }
    }
    /// <summary>
    /// 5 while the Santa elder is current, otherwise 8.
    /// </summary>
    public static int BossPredictionTurns
    {
        get
        {
            return Game.ElderH.IsCurrent(ElderID.Santa) ? 5 : (VersionChecker.HasDifficultyChangeVersion ? 8 : 8);
        }
    }

    /// <summary>
    /// Alias of PredictionTurns, so it moves whenever predictionTurns is written.
    /// </summary>
    public static int DangerMultiplier
    {
        get { return PredictionTurns; }
    }
    public int EventThreatCurveTurnsOffset { get { return PConfig.I.EventThreatCurveTurnsOffset.Get(); } }
    /* RESEARCH */
    public int ResearchPointsBase { get { return PConfig.I.ResearchPointsBase.Get(); } }
    public float ResearchPointsIncrease { get { return PConfig.I.ResearchPointsIncrease.Get(); } }
    /* SEASONS AND DESTINIES */
    public int FirstSeasonDays
    {
        get
        {
            // Index 1 is the second period of YearController's season sequence; its ActualTurns is
            // the base for every first-season value below.
            int turns = MonoSingleton<YearController>.I.SeasonSequence.Periods[1].ActualTurns;
            if (demoEnabled)
            {
                turns -= demoReducedTurnsPerSeason;
            }
            // Checked after the demo reduction, so the speedup's fixed 45 replaces the result even
            // in demo.
            if (EventController.START_GAME_SPEEDUP)
            {
                turns = 45;
            }
            return turns;
        }
    }
    /// <summary>
    /// Floors FirstSeasonDays times startingSeasonPercent: 45 * 0.5 = 22.5 becomes 22, and 48 * 0.5
    /// gives 24.
    /// </summary>
    public int FirstSeasonDayOffset
    {
        get
        {
            return demoEnabled ? Mathf.FloorToInt(FirstSeasonDays * startingSeasonPercent) : Mathf.FloorToInt(FirstSeasonDays * startingSeasonPercent);
        }
    }
    public int DayOffsetForGameStart
    {
        get
        {
            return demoEnabled ? 0 : ManualDayOffsetForGameStart;
        }
    }
    /// <summary>
    /// Destiny spacing minus the bootstrap turns after the prophecy; a short season can make it
    /// negative, e.g. 12 / 3 - 5 = -1.
    /// </summary>
    public int TurnsBeforeApocalypseVision
    {
        get
        {
            return DaysBetweenFirstDestinyEvents - TurnsOfFirstBootstrapAfterProphecy;
        }
    }
    public int DaysBetweenFirstDestinyEvents
    {
        get
        {
            // Integer division truncates: 60 gives 20, 50 gives 16.
            return FirstSeasonDays / 3;
        }
    }
    public int DestinyStartOffset
    {
        get
        {
            // Twice the destiny spacing: 20 becomes 40.
            return DaysBetweenFirstDestinyEvents * 2;
        }
    }
    /// <summary>
    /// Also surfaced as text through GetGameVar for GAME_YEARS.
    /// </summary>
    public int TargetEndGameYear
    {
        get
        {
            return MonoSingleton<YearController>.I.SeasonSequence.TotalYears();
        }
    }
    public int TargetEndGameDays
    {
        get
        {
            return MonoSingleton<YearController>.I.SeasonSequence.TotalTurns(false);
        }
    }
    /// <summary>
    /// Subtracts YearController's ApocalypseDuration from TotalTurns(false); the Unclamped variant
    /// below does the same starting from TotalTurns(true).
    /// </summary>
    public int TargetEndGameDays_BeforeApocalypse
    {
        get
        {
            return TargetEndGameDays - MonoSingleton<YearController>.I.ApocalypseDuration;
        }
    }
    public int TargetEndGameDays_Unclamped
    {
        get
        {
            return MonoSingleton<YearController>.I.SeasonSequence.TotalTurns(true) - MonoSingleton<YearController>.I.ApocalypseDuration;
        }
    }
    /// <summary>
    /// Passes through the day YearController reports for the apocalypse start, with no local
    /// adjustment.
    /// </summary>
    public int TurnApocalypseForcefullyStarts
    {
        get
        {
            return MonoSingleton<YearController>.I.DayApocalypseStarts;
        }
    }
    /// <summary>
    /// Same value as TargetEndGameDays_BeforeApocalypse.
    /// </summary>
    public int TurnNormalGameEnds
    {
        get
        {
            return TargetEndGameDays_BeforeApocalypse;
        }
    }
    public bool bootstrapAtApocalypse { get { return false; } }

    public int targetEndDemoDays
    {
        get
        {
            return demoTurnsEventBoss;
        }
    }
    #endregion
    #endregion

    #region Animation Times

    #region Speed Multipliers
    public int UltraFastRunSpeed { get { return TConfig.I.FastPassTurn_RunSpeed ? creatureInstantRunningSpeed : creatureFlashRunningSpeed; } }
    #endregion
    
    #endregion

    #region Analytics
    /// <summary>
    /// Mirrors the player's opt-in stored in OConfig; no inspector field here overrides it.
    /// </summary>
    public bool sendAnalytics
    {
        get
        {
            return OConfig.Instance.analyticsOptedIn;
        }
    }
    #endregion
}
