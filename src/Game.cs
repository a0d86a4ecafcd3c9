using System;
using System.Collections;
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// The root of the game: the singleton every part reaches as Game.I. It holds the handlers and
/// creates them when the program starts (each root object comes from its prefab
/// Resources/Prefabs/TypeName when there is one, else it is a new object with the component), boots the data, shows the title, starts or continues a story and passes the turns.
///
/// Boot order (BootCO): GConfig.Define (in Awake, before any handler) - numbers - options and
/// language - expansions - resource and event data - handlers' initialisation - save systems,
/// profile and highscores - options screen - Ready - title.
/// </summary>
public class Game : MonoBehaviour
{
    public enum GamePhase
    {
        MAIN_MENU,
        INTRO,
        PLAY_TIME
    }

    public const string GAME_SAVE_KEY = "game";
    public const string OPTIONS_SAVE_KEY = "options";
    public const string STATS_SAVE_KEY = "stats";

    /// <summary>
    /// Event definitions are loaded by the boot's coroutine, not inside EventController.Initialise.
    /// </summary>
    public static bool LOAD_ASYNCH_AWAKE = true;

    #region Statics

    public static Game I { get; private set; }

    /// <summary>
    /// The handlers exist and the data is loaded.
    /// </summary>
    public static bool Ready { get; private set; }

    /// <summary>
    /// The day of the story, from 1 (plus TConfig.StartDay).
    /// </summary>
    public static int CurrentDay { get; set; } = 1;

    /// <summary>
    /// The turns passed in this story.
    /// </summary>
    public static int CurrentTurn { get; set; }

    public static ElderDefinitionHandler ElderH
    {
        get { return I.elderDefinitionHandler; }
    }

    #endregion

    #region Scene

    public Camera MainCamera;
    public Transform WorldTransform;
    public GameObject guiMain;
    public bool TEST_SCENE;

    public Vector3 WorldPos
    {
        get { return WorldTransform.position; }
    }

    public Vector3 WorldPosForSaving;

    #endregion

    #region State

    public GamePhase gamePhase = GamePhase.MAIN_MENU;
    public GameControllerSaveData saveData = new GameControllerSaveData();
    public bool isPerformingFirstPlacement;
    public bool IsGeneratingGame;
    public bool IsQuitting;
    public bool IsPaused { get; private set; }

    private bool gameStarted;

    public Action onStartNewDay;
    public Action onStartPhaseEndTurn;
    public Action onStartPhaseMorning;
    public Action onStartPhaseGathering;
    public Action onStartApocalypse;
    public Action onResetApocalypse;

    #endregion

    #region Save

    public ISaveSystem saveSystemGame;
    public ISaveSystem saveSystemOptions;
    public ISaveSystem saveSystemStats;
    public SaveGameData SaveGameData;
    public PlayerProfileData PlayerProfileData;
    public PlayerGameDetails playerGameDetails;
    public CRandom cRandom;

    #endregion

    #region Handlers

    public StartGameController startGameController;
    public PassTurnController passTurnController;
    public DifficultyHandler difficultyHandler;
    public PlayTimeHandler playTimeHandler;
    public CameraIntroController cameraIntroController;
    public GameLoader gameLoader;
    public ExpansionController expansionController;
    public OptionsGenerator optionsGenerator;
    public ExperimentalHandler experimentalHandler;

    public EventController eventController;
    public ResourcesHandler resourcesHandler;
    public HighscoreHandler highScoreHandler;
    public StatisticsHandler statisticsHandler;
    public BuildingsHandler buildingsHandler;
    public BuildingPlacementHandler BuildingPlacementHandler;
    public ResearchHandler researchHandler;
    public ResearchRandomizer researchRandomizer;
    public MapController mapController;
    public Grid grid;
    public WalkableGrid walkableGrid;
    public CreaturesHandler creaturesHandler;
    public CreaturesResourcesUI CreaturesResourcesHandler;
    public PipsHandler pipsHandler;
    public Elder elder;
    public ElderDefinitionHandler elderDefinitionHandler;
    public ScalesHandler scalesHandler;
    public TraitsHandler traitsHandler;
    public SpecialStatesHandler specialStatesHandler;
    public SpecialCreatureActionLibrary specialCreatureActionLibrary;
    public SpecialFXHandler specialFXHandler;
    public ItemsHandler itemsHandler;
    public UnlocksHandler unlocksHandler;
    public YearController yearController;
    public WindHandler WindHandler;
    public DayColorHandler dayColorHandler;
    public SideMistsController SideMistsController;
    public GameCutscenesHandler GameCutscenesHandler;
    public TutorialController tutorialController;
    public InstructionsHandler instructionsHandler;
    public BugReportHandler bugReportHandler;
    public AudioController audioController;
    public MusicController musicController;
    public SpritesHandler spritesHandler;
    public MaterialHelper materialHelper;
    public FontMaterialHelper fontHelper;

    /// <summary>
    /// Shows the villagers' counts on the actions UI and the pass-the-day prompt (refreshed each
    /// frame of a started story).
    /// </summary>
    public ActionsHandler actionsHandler = new ActionsHandler();

    #endregion

    #region Views

    public CameraZoomer cameraZoomer;
    public CameraResizer cameraResizer;
    public CameraShaker cameraShaker;
    public InterfaceRepositioner interfaceRepositioner;
    public LoadingMessage loadingMessage;
    public ConfirmationMessage confirmationMessage;
    public OptionsMessage optionsMessage;
    public AugurMessage augurMessage;
    public CursorGui cursorGui;
    public ToolTipPopUp toolTipPopUp;
    public FloatingManager floatingManager;
    public ResourcesPoolGui resourcesPoolGui;
    public UIScalesHandler scalesHandlerGUI;
    public UIPredictionsList uiPredictionList;
    public ArrivedEventUI arrivedEventUI;
    public ActionsUI ActionsUi_Left;
    public BuildingInfo buildingInfo;
    public BuildingActionMenu buildingActionMenu;
    public BuildingSelectionUI buildingSelectionUI;
    public BuildingViewer buildingViewer;
    public CustomAreaPanel customAreaPanel;
    public GameElementsInfosController gameElementsInfosController;
    public Eventopedia eventopedia;
    public ResearchTree researchTree;
    public ScreenFlashGui screenFlashGui;
    public SkyScreen skyScreen;
    /// <summary>
    /// The day of the story on the screen, with the date within the season.
    /// </summary>
    public TooltipDate dateUI;

    #endregion

    #region Creation

    private Transform configRoot;
    private Transform handlersRoot;

    private void Awake()
    {
        I = this;
        Ready = false;

        // The configs first: every handler reads GConfig.I.
        configRoot = NewChild("Config");
        GConfig gConfig = configRoot.gameObject.AddComponent<GConfig>();
        TextAsset gConfigAsset = Resources.Load<TextAsset>("Config/GConfig");
        if (gConfigAsset != null)
        {
            JsonUtility.FromJsonOverwrite(gConfigAsset.text, gConfig);
        }
        GConfig.Define();
        configRoot.gameObject.AddComponent<PConfig>();

        CreateScene();
        CreateHandlers();
        CreateViews();
    }

    private Transform NewChild(string childName, Transform parent = null)
    {
        GameObject go = new GameObject(childName);
        go.transform.SetParent(parent != null ? parent : transform, false);
        return go.transform;
    }

    /// <summary>
    /// The object with T: from its prefab Resources/Prefabs/TypeName when there is one, else a new
    /// object holding just the component.
    /// </summary>
    private T Create<T>(Transform parent) where T : Component
    {
        string typeName = typeof(T).Name;
        try
        {
            GameObject prefab = Resources.Load<GameObject>("Prefabs/" + typeName);
            if (prefab != null)
            {
                GameObject instance = Instantiate(prefab, parent);
                instance.name = typeName;
                T component = instance.GetComponentInChildren<T>(true);
                if (component != null)
                {
                    return component;
                }
                Debug.LogError($"Prefab {typeName} has no {typeName} component");
            }
            GameObject go = new GameObject(typeName);
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
        catch (Exception e)
        {
            Debug.LogError($"Could not create {typeName}: {e}");
            return null;
        }
    }

    private void CreateScene()
    {
        WorldTransform = NewChild("World");

        Transform cameraTr = NewChild("Main Camera");
        MainCamera = cameraTr.gameObject.AddComponent<Camera>();
        MainCamera.orthographic = true;
        // The gamma and saturation options act on the camera's colour correction.
        cameraTr.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionCurves>();
        // The screenshot key's capture runs after the camera's drawing (OnPostRender).
        cameraTr.gameObject.AddComponent<HiResScreenShots>().SaveFolder = Application.persistentDataPath + "/Screenshots/";

        GameObject staticCamera = NewChild("Static Camera").gameObject;
        staticCamera.AddComponent<Camera>();
        staticCamera.AddComponent<PixelPerfectStaticCamera>();

        guiMain = NewChild("GuiMain").gameObject;
        guiMain.AddComponent<Canvas>();
        NewChild("EventSystem").gameObject.AddComponent<UnityEngine.EventSystems.EventSystem>();

        // One UI layer per input layer (InputEnabler finds them in its Awake), each with the image
        // that stops the pointer while its layer is open; only the game's layer starts open.
        for (int i = 0; i < (int)InputEnabler.InputLayer.COUNT; i++)
        {
            UILayer uiLayer = NewChild("Layer_" + (InputEnabler.InputLayer)i, guiMain.transform).gameObject.AddComponent<UILayer>();
            uiLayer.layer = (InputEnabler.InputLayer)i;
            uiLayer.InputStopper = uiLayer.gameObject.AddComponent<UnityEngine.UI.Image>();
            uiLayer.InputStopper.enabled = i == 0;
        }

        gameLoader = Create<GameLoader>(transform);
        if (gameLoader != null)
        {
            loadingMessage = Create<LoadingMessage>(gameLoader.transform);
        }
    }

    private void CreateHandlers()
    {
        handlersRoot = NewChild("Handlers");
        Transform h = handlersRoot;

        saveSystemGame = new JSONSaveSystem(GAME_SAVE_KEY);
        saveSystemStats = new JSONSaveSystem(STATS_SAVE_KEY);
        JSONSaveSystem options = new JSONSaveSystem(OPTIONS_SAVE_KEY);
        // The player's options ride along in the options save.
        options.onBeforeSave += () => options.SetSerialized("OConfig", OConfig.Instance);
        options.onAfterLoad += () =>
        {
            OConfig loaded = OConfig.CreateDefault();
            options.PopulateSerialized("OConfig", loaded);
            OConfig.Instance = loaded;
        };
        saveSystemOptions = options;

        PlayerProfileData = new PlayerProfileData();
        playerGameDetails = new PlayerGameDetails();
        difficultyHandler = new DifficultyHandler();
        SaveGameData = new SaveGameData();
        cRandom = CRandom.I;

        Create<InputEnabler>(h);
        startGameController = Create<StartGameController>(h);
        passTurnController = Create<PassTurnController>(h);
        playTimeHandler = Create<PlayTimeHandler>(h);
        cameraIntroController = Create<CameraIntroController>(h);
        expansionController = Create<ExpansionController>(h);
        experimentalHandler = Create<ExperimentalHandler>(h);

        audioController = Create<AudioController>(h);
        musicController = Create<MusicController>(h);
        spritesHandler = Create<SpritesHandler>(h);
        materialHelper = Create<MaterialHelper>(h);
        fontHelper = Create<FontMaterialHelper>(h);
        bugReportHandler = Create<BugReportHandler>(h);

        mapController = Create<MapController>(h);
        grid = Create<Grid>(h);
        walkableGrid = Create<WalkableGrid>(h);
        yearController = Create<YearController>(h);
        WindHandler = Create<WindHandler>(h);
        dayColorHandler = Create<DayColorHandler>(h);
        SideMistsController = Create<SideMistsController>(WorldTransform);
        Create<SyncAnimationsHandler>(h);
        // The world around the village: its forests and props (placed on the grid's edges), the
        // volcano, the sea.
        Create<WorldReposition>(WorldTransform);
        Create<VolcanoController>(WorldTransform);
        Create<SeaAreaController>(WorldTransform);
        Create<SeaCreator>(WorldTransform).CreateTiles_FakeGrid();

        scalesHandler = Create<ScalesHandler>(h);
        traitsHandler = Create<TraitsHandler>(h);
        specialStatesHandler = Create<SpecialStatesHandler>(h);
        elderDefinitionHandler = Create<ElderDefinitionHandler>(h);
        resourcesHandler = Create<ResourcesHandler>(h);
        researchHandler = Create<ResearchHandler>(h);
        researchRandomizer = Create<ResearchRandomizer>(h);
        buildingsHandler = Create<BuildingsHandler>(h);
        BuildingPlacementHandler = Create<BuildingPlacementHandler>(h);
        creaturesHandler = Create<CreaturesHandler>(h);
        pipsHandler = Create<PipsHandler>(h);
        specialCreatureActionLibrary = Create<SpecialCreatureActionLibrary>(h);
        specialFXHandler = Create<SpecialFXHandler>(h);
        itemsHandler = Create<ItemsHandler>(h);
        eventController = Create<EventController>(h);
        // EventController finds its apocalypse on its own object.
        if (eventController != null && eventController.GetComponent<ApocalypseController>() == null)
        {
            eventController.gameObject.AddComponent<ApocalypseController>();
        }
        statisticsHandler = Create<StatisticsHandler>(h);
        Create<HistoryHelper>(h);
        unlocksHandler = Create<UnlocksHandler>(h);
        GameCutscenesHandler = Create<GameCutscenesHandler>(h);
        tutorialController = Create<TutorialController>(h);
        instructionsHandler = Create<InstructionsHandler>(h);
    }

    private void CreateViews()
    {
        Transform cameraTr = MainCamera.transform;
        cameraZoomer = Create<CameraZoomer>(cameraTr);
        cameraResizer = Create<CameraResizer>(cameraTr);
        cameraShaker = Create<CameraShaker>(cameraTr);

        Transform ui = guiMain.transform;
        // The licence check covers the screen when the game runs where it may not.
        Create<SiteLock>(ui);
        interfaceRepositioner = Create<InterfaceRepositioner>(ui);
        cursorGui = Create<CursorGui>(ui);
        toolTipPopUp = Create<ToolTipPopUp>(ui);
        floatingManager = Create<FloatingManager>(ui);
        resourcesPoolGui = Create<ResourcesPoolGui>(ui);
        scalesHandlerGUI = Create<UIScalesHandler>(ui);
        uiPredictionList = Create<UIPredictionsList>(ui);
        arrivedEventUI = Create<ArrivedEventUI>(ui);
        ActionsUi_Left = Create<ActionsUI>(ui);
        // The village-wide actions sit on the actions UI, shown with it.
        Create<GlobalSpecialActions>(ActionsUi_Left.transform);
        // The counts of the village's farm animals, beside the villagers' counts.
        CreaturesResourcesHandler = Create<CreaturesResourcesUI>(ActionsUi_Left.transform);
        CreaturesResourcesHandler.Initialise();
        buildingInfo = Create<BuildingInfo>(ui);
        buildingActionMenu = Create<BuildingActionMenu>(ui);
        buildingViewer = Create<BuildingViewer>(ui);
        // The log of the day's short messages.
        Create<GameLogGUI>(ui).Initialise();
        customAreaPanel = Create<CustomAreaPanel>(ui);
        gameElementsInfosController = Create<GameElementsInfosController>(ui);
        eventopedia = Create<Eventopedia>(ui);
        researchTree = Create<ResearchTree>(ActionsUi_Left.transform);
        screenFlashGui = Create<ScreenFlashGui>(ui);
        skyScreen = Create<SkyScreen>(ui);
        Create<CurrentTrackGUI>(ui).Initialise();
        // The question takes the input on the panels' layer while it is open.
        confirmationMessage = Create<ConfirmationMessage>(ui.Find("Layer_" + InputEnabler.InputLayer.PANELS_MAIN));
        optionsMessage = Create<OptionsMessage>(ui);
        // The news of the game's versions, opened from the title.
        Create<NewsMessage>(ui.Find("Layer_" + InputEnabler.InputLayer.PANELS_MAIN));
        // The hints, each named "Hint-Name" after what unlocks it, over the game on the tutorial's layer.
        Create<InstructionMessage>(ui.Find("Layer_" + InputEnabler.InputLayer.TUTORIAL));
        augurMessage = Create<AugurMessage>(ui);
        highScoreHandler = Create<HighscoreHandler>(ui);
        // The feedback popup, found by its name by the feedback helpers on it.
        Create<Stomt.StomtPopup>(ui);
        // The options screen holds its generator (Prefabs/OptionsMessage).
        optionsGenerator = optionsMessage != null ? optionsMessage.GetComponentInChildren<OptionsGenerator>(true) : null;
        if (optionsGenerator == null)
        {
            optionsGenerator = Create<OptionsGenerator>(ui);
        }
        dateUI = Create<TooltipDate>(ui);
        // The story's play time shows beside the date.
        Create<TimeUI>(dateUI.transform);
        cameraResizer.SetOrthoSize(cameraResizer.defaultOrthoSize, true);
        cameraZoomer.Initialise();
        actionsHandler.Initialise(ActionsUi_Left, ActionsUi_Left.GetComponentInChildren<ActionsNextTurnAnimation>(true));
        // The choice of a building to build sits on the village's HUD.
        buildingSelectionUI = Create<BuildingSelectionUI>(ActionsUi_Left.transform);
        buildingSelectionUI.InitialiseSelection();
        // The recap of the villagers opens from its button on the village's HUD.
        CreaturesRecapMenu recap = Create<CreaturesRecapMenu>(ActionsUi_Left.transform);
        recap.transform.parent.Find("BtnRecap").GetComponent<ActionButton>().action = () => recap.GetComponent<MessagePanel>().OpenMenu();

        // The title: its prefab, or a line of text.
        GameObject titlePrefab = Resources.Load<GameObject>("Prefabs/TitleScreen");
        GameObject title = titlePrefab != null ? Instantiate(titlePrefab, ui) : NewChild("TitleScreen", ui).gameObject;
        title.name = "TitleScreen";
        if (titlePrefab == null)
        {
            title.AddComponent<UnityEngine.UI.Text>();
        }
        cameraIntroController.titleScreen = title;

        // The front-end menus, when their prefabs are there.
        CreateMenu<CurrentSlotMenu>(ui);
        CreateMenu<NewGameMenu>(ui);
        CreateMenu<CreditsMenu>(ui);
        CreateMenu<GameMenu>(ui);
    }

    private void CreateMenu<T>(Transform parent) where T : Component
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/" + typeof(T).Name);
        if (prefab == null)
        {
            return;
        }
        try
        {
            Instantiate(prefab, parent).name = typeof(T).Name;
        }
        catch (Exception e)
        {
            Debug.LogError($"Could not create {typeof(T).Name}: {e}");
        }
    }

    #endregion

    #region Boot

    private void Start()
    {
        StartCoroutine(BootCO());
    }

    private IEnumerator BootCO()
    {
        NumbersHelper.InitNumbers();

        // The stored options, then the language they name.
        saveSystemOptions.Load();
        LocalizationEngine.SetLanguage(Capitalized(OConfig.Instance.language), true);

        SetLoadingMessage("loading");
        expansionController.Initialise();

        SetLoadingMessage("loading_resources");
        yield return ResourcesHandler.LoadDataCO();
        SetLoadingMessage("loading_events");
        yield return EventController.LoadDataCO();

        grid.Init();
        resourcesHandler.Initialise();
        eventController.Initialise(cRandom, scalesHandler, arrivedEventUI, uiPredictionList, TEST_SCENE);
        if (LOAD_ASYNCH_AWAKE)
        {
            yield return eventController.LoadAvailableEventDefinitionsCO(true);
        }
        onStartApocalypse += RecordApocalypseStart;

        // The profile of the current slot, its highscores and statistics.
        saveSystemStats.Load();
        PlayerProfileData.Load();
        highScoreHandler.Initialise(saveSystemStats);
        // The highscores screen starts shown so that Initialise finds its rows (an inactive screen
        // has none); it hides until a story ends.
        highScoreHandler.screen.Hide();
        skyScreen.Initialise();
        MonoSingleton<AnalyticsHelper>.I.SetupAnalytics();
        // The player's picture from the platform, when it runs.
        Steamworks.CSteamID steamId = MySteamUtils.PlayerSteamId;
        if (!steamId.Equals(Steamworks.CSteamID.Nil))
        {
            playerGameDetails.playerIcon = MySteamUtils.GetSteamImageAsTexture2D(Steamworks.SteamFriends.GetLargeFriendAvatar(steamId));
        }

        // The options screen is built only when its rows' templates are there (its prefab).
        if (optionsGenerator != null && optionsGenerator.boolPrefab != null)
        {
            yield return optionsGenerator.InitialiseCO();
            // The stored options take effect once, as their rows apply them.
            foreach (var holder in optionsMessage.GetComponentsInChildren<OptionsValueHolder>(true))
            {
                holder.ApplyStored();
            }
        }

        Ready = true;
        if (loadingMessage != null)
        {
            loadingMessage.HideLoading();
        }
        else if (gameLoader != null)
        {
            gameLoader.HideIt();
        }

        ShowTitle();

        if (TConfig.I.skipIntro)
        {
            startGameController.NewGame_FromName_ToLevel();
        }
    }

    private void SetLoadingMessage(string key)
    {
        if (GameLoader.I.isSet)
        {
            GameLoader.I.r.SetLoadingMessage(LocalizationEngine.GetText(key));
        }
    }

    private static string Capitalized(string s)
    {
        return string.IsNullOrEmpty(s) ? s : char.ToUpper(s[0]) + s.Substring(1);
    }

    public void ShowTitle()
    {
        gamePhase = GamePhase.MAIN_MENU;
        SetHudShown(false);
        musicController.SetLounge(true);
        UnityEngine.UI.Text titleText = cameraIntroController.titleScreen.GetComponent<UnityEngine.UI.Text>();
        if (titleText != null && string.IsNullOrEmpty(titleText.text))
        {
            titleText.text = LocalizationEngine.GetText("title_press_any_key");
        }
        cameraIntroController.MoveToTitle(true, false);
    }

    /// <summary>
    /// The village's own widgets (villagers' counts, the next day button, the date, the pool of
    /// resources) are shown only while a story is played.
    /// </summary>
    private void SetHudShown(bool shown)
    {
        ActionsUi_Left.gameObject.SetActive(shown);
        dateUI.gameObject.SetActive(shown);
        resourcesPoolGui.gameObject.SetActive(shown);
    }

    private void RecordApocalypseStart()
    {
        eventController.saveData.apocalypseArrived = true;
        eventController.saveData.apocalypseDayStart = CurrentDay;
    }

    #endregion

    #region Story

    /// <summary>
    /// Drops the story being played: every clearable handler empties, the day count restarts.
    /// </summary>
    public IEnumerator ClearGame()
    {
        gameStarted = false;
        gamePhase = GamePhase.MAIN_MENU;
        isPerformingFirstPlacement = false;

        foreach (var behaviour in handlersRoot.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour is IClearable clearable)
            {
                clearable.Clear();
            }
        }
        foreach (var behaviour in guiMain.GetComponentsInChildren<MonoBehaviour>(true))
        {
            if (behaviour is IClearable clearable)
            {
                clearable.Clear();
            }
        }
        if (SaveGameData.GameDefsData != null)
        {
            SaveGameData.Clear();
        }
        // Each story writes its history on a helper of its own: StartHistory subscribes it once.
        DestroyImmediate(HistoryHelper.I.gameObject);
        Create<HistoryHelper>(handlersRoot);

        saveData = new GameControllerSaveData();
        CurrentDay = TConfig.I.StartDay + 1;
        CurrentTurn = 0;
        // Objects destroyed by the clear go at the end of this frame.
        yield return null;
    }

    /// <summary>
    /// Builds a new story: the map, the scales, the elder, research, buildings and creatures, then
    /// the starting resources and events (resources need the elder and the known buildings).
    /// </summary>
    public IEnumerator GenerateNewGameCO()
    {
        IsGeneratingGame = true;
        yield return mapController.InitialiseNewGameStartCO();
        scalesHandler.InitialiseNewGameStart();
        elderDefinitionHandler.InitialiseNewGameStart();
        difficultyHandler.RegisterCurrentModifiers();
        researchHandler.InitialiseNewGameStart();
        buildingsHandler.InitialiseNewGameStart();
        yield return creaturesHandler.InitialiseNewGameStartCO();
        buildingsHandler.CheckForHomelessCreaturesFindingHomes();

        resourcesHandler.InitialiseNewGameStart();
        resourcesHandler.InitCurrentGame();
        // The first day starts: the starting resources are the village's stock, not gains of the
        // day (a load takes those off, to book them again from the buildings).
        resourcesHandler.ResetResourcesDaily(false);
        // The starting buildings were built before the village had its stock: each chooses the
        // exchange it can pay for now.
        foreach (var b in buildingsHandler.currentBuildings)
        {
            b.InitialiseCorrectProductionExchange();
        }
        buildingsHandler.ReserveFood();

        eventController.NewGameReinit();
        eventController.InitialiseNewGameStart();
        IsGeneratingGame = false;
    }

    /// <summary>
    /// After a load, once every handler has its values: today's resources, the buildings' workers
    /// and reserves, the events' views and the view position come back.
    /// </summary>
    public IEnumerator InitialisePostLoad()
    {
        resourcesHandler.InitCurrentGame();
        // The day's gains and reservations are taken off the stock only when the buildings put
        // them back from their actions (LoadGainingReserves and LoadSpendingReserves work when
        // resources are spent on commit); otherwise the saved stock stands as it was.
        if (GConfig.I.spendOnCommit)
        {
            resourcesHandler.ResetResourcesDaily(true);
        }

        foreach (var b in new List<Building>(buildingsHandler.currentBuildings))
        {
            // A turn's work ends with the building's action cleared (StopWorkAnimation) while its
            // workers stay: they come back for its use or its construction, and the action is
            // cleared again, as it was saved.
            bool idleWorkers = !b.ActionChoice.HasAction() && b.loadedWorkerSequentialIDs.HasElements();
            if (idleWorkers)
            {
                b.ActionChoice.action = b.IsBuilt ? WorkAction.Use : b.definition.BuildAction;
            }
            b.LoadAssignedCreatures();
            if (idleWorkers)
            {
                b.ActionChoice.ClearAction();
            }
            b.LoadSpendingReserves();
            b.LoadGainingReserves();
            b.RefreshPostLoad();
        }
        buildingsHandler.CheckForHomelessCreaturesFindingHomes();
        // The food for tonight is reserved again, as it was when the day started.
        buildingsHandler.ReserveFood();

        yield return eventController.InitialisePostLoad();
        WorldTransform.position = WorldPosForSaving;
    }

    /// <summary>
    /// The story starts (or resumes) on the village: the camera goes down, the events start and
    /// the player gets the turn. A new story shows its first visions and is saved at once.
    /// </summary>
    public IEnumerator StartPlayingCO(bool newGame)
    {
        gamePhase = GamePhase.INTRO;
        yearController.ForceSeasonGraphics(YearController.SeasonFromAbsDay(CurrentDay), true);
        cameraIntroController.MoveToLevel(false);
        yield return new WaitForSeconds(cameraIntroController.moveDuration);

        eventController.StartGame();
        if (newGame)
        {
            yield return eventController.ShowPendingVisionsCO(true);
        }

        SetHudShown(true);
        gameStarted = true;
        gamePhase = GamePhase.PLAY_TIME;
        musicController.SetLounge(false);
        if (newGame && GConfig.I.enableLoading)
        {
            SaveGame();
        }
        tutorialController.Refresh();
    }

    public void SaveGame()
    {
        SaveGameData.Save(this);
        HistoryHelper.I.SaveHistory();
        saveSystemGame.Save();
        highScoreHandler.SaveGameProgress();
        PlayerProfileData.Save();
    }

    /// <summary>
    /// Next day. Unless confirmed, hunger tonight, else idle workers, are pointed out first when the
    /// options ask for it.
    /// </summary>
    public void ActionGoToNextDay(bool confirmed)
    {
        if (!CanAct())
        {
            return;
        }

        // Hunger first: the creatures that will find nothing to eat tonight.
        buildingsHandler.ReserveFood();
        if (!confirmed && GConfig.I.hungerPassTurnConfirmation && OConfig.Instance.confirmPassTurnOnHunger
            && buildingsHandler.NUnfedTonight > 0)
        {
            confirmationMessage.PoseQuestion(LocalizationEngine.GetText("question_passturn_hunger", buildingsHandler.NUnfedTonight.ToString()),
                () => ActionGoToNextDay(true), null, false);
            return;
        }

        if (!confirmed && GConfig.I.workersPassTurnConfirmation && OConfig.Instance.confirmPassTurnOnWorkers
            && pipsHandler.NWorkableFreePips > 0)
        {
            confirmationMessage.PoseQuestion(LocalizationEngine.GetText("question_passturn_workers", pipsHandler.NWorkableFreePips.ToString()),
                () => ActionGoToNextDay(true), null, false);
            return;
        }

        BuildingPlacementHandler.CancelPlacement();
        StartCoroutine(GoToNextDayCO());
    }

    private IEnumerator GoToNextDayCO()
    {
        yield return passTurnController.PassTurnCO();
        // The day's work is done once no building is still advancing its construction.
        while (buildingsHandler.currentBuildings.Exists(b => b.isWipAdvancing))
        {
            yield return null;
        }
        HistoryHelper.I.StepHistory(CurrentDay);

        if (ShouldEndGame(out bool won))
        {
            yield return EndGameCO(won);
            yield break;
        }

        if (GConfig.I.autoSaveEachTurn && GConfig.I.enableLoading && gameStarted)
        {
            SaveGame();
        }
        tutorialController.Refresh();
    }

    #endregion

    #region End

    /// <summary>
    /// After a turn the story ends when the village is lost (no villager left alive), or won when
    /// the apocalypse is over and the village came through it.
    /// </summary>
    public bool ShouldEndGame(out bool won)
    {
        won = false;
        if (!gameStarted || saveData.gameEnded)
        {
            return false;
        }
        if (pipsHandler.GetAllAlivePips_NoAlloc().Count == 0)
        {
            return true;
        }
        won = eventController.ApocalypseIsFinished();
        return won;
    }

    /// <summary>
    /// The end of the story: its save goes, its score is computed and stored in the highscores,
    /// which are shown until the player closes them; the title then shows.
    /// </summary>
    public IEnumerator EndGameCO(bool won)
    {
        saveData.gameEnded = true;
        saveData.gameWon = won;
        // The story is over: the highscores close onto the menus.
        gamePhase = GamePhase.MAIN_MENU;
        eventController.EndGame();
        HistoryHelper.I.StopHistory();
        if (won)
        {
            PlayerProfileData.AddWonStory();
        }
        yield return SaveGameData.Delete();

        if (GConfig.I.EnableHighscores)
        {
            yield return highScoreHandler.EndGameAndWaitForCloseCO();
        }

        yield return ClearGame();
        ShowTitle();
    }

    #endregion

    #region Queries

    public bool IsPhase(GamePhase phase)
    {
        return gamePhase == phase;
    }

    public bool GameIsStarted()
    {
        return gameStarted;
    }

    public bool IsCurrentlyLoading
    {
        get { return SaveGameData != null && SaveGameData.CurrentlyLoading; }
    }

    public bool IsPlayTime()
    {
        return gameStarted && gamePhase == GamePhase.PLAY_TIME && !passTurnController.IsPassing;
    }

    public bool CanAct()
    {
        return IsPlayTime() && !IsPaused && !IsCurrentlyLoading && !saveData.gameEnded;
    }

    public bool IsAnyPassTurnTime()
    {
        return passTurnController.IsPassing;
    }

    /// <summary>
    /// The workers are at work (morning of the pass).
    /// </summary>
    public bool IsPassWaitingTime()
    {
        return passTurnController.Phase == PassTurnController.TurnPhase.MORNING;
    }

    public bool IsPassNightTime()
    {
        return passTurnController.Phase == PassTurnController.TurnPhase.NIGHT;
    }

    /// <summary>
    /// Events arrive at night.
    /// </summary>
    public bool IsShowingEvents()
    {
        return IsPassNightTime();
    }

    public bool IsInCutscene()
    {
        return gamePhase == GamePhase.INTRO;
    }

    public bool FirstTurnPassed()
    {
        return CurrentTurn > 0;
    }

    public bool ThisIsFirstTurnAtGathering()
    {
        return CurrentTurn == 1 && passTurnController.Phase == PassTurnController.TurnPhase.GATHERING;
    }

    public bool IsGameWon()
    {
        return saveData.gameWon;
    }

    #endregion

    #region Actions

    public void SetPaused(bool paused)
    {
        IsPaused = paused;
    }

    /// <summary>
    /// Hides the menus around the village (for a zoomed view).
    /// </summary>
    public void HideFrontMenus(bool forceHidden, bool performAnimation)
    {
        foreach (var menu in guiMain.GetComponentsInChildren<HidingMenuHandler>(true))
        {
            menu.SetPhaseHidden(forceHidden, performAnimation);
        }
    }

    public void ShowFrontMenus()
    {
        foreach (var menu in guiMain.GetComponentsInChildren<HidingMenuHandler>(true))
        {
            menu.SetPhaseShown();
        }
    }

    public void WholeVillage_Scared()
    {
        creaturesHandler.WholeVillage_Scared();
    }

    public void WholeVillage_Dance()
    {
        creaturesHandler.WholeVillage_Dance();
    }

    private void LateUpdate()
    {
        if (gameStarted && !IsGeneratingGame && !IsCurrentlyLoading)
        {
            actionsHandler.UpdateCurrentAvailableActions();
            dateUI.GetOrAddComponent<TextUI>().Text = LocalizationEngine.GetText("ui_day", CurrentDay.ToString(), dateUI.LogicTooltipText);
        }
    }

    /// <summary>
    /// The story in play is saved as the game closes; a turn half passed is not (the save made
    /// when the last turn ended stands).
    /// </summary>
    private void OnApplicationQuit()
    {
        IsQuitting = true;
        if (GConfig.I != null && GConfig.I.autoSaveAtQuit && GConfig.I.enableLoading && gameStarted && !IsCurrentlyLoading
            && !saveData.gameEnded && !IsAnyPassTurnTime())
        {
            SaveGame();
        }
    }

    #endregion
}
