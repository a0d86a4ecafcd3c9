/*
 * Tracks one building's lifecycle, production and layout on the map. Its definition, terrain and
 * persisted save data are set first. After that, SetState runs the exit handler of the old state
 * and then the enter handler of the new one. Those handlers switch presence, effects, hitpoints
 * and feedback on or off. A change in presence turns every static and dynamic trait on or off and
 * asks the placement and map controllers to recompute distances and borders. UpdateOutputResources
 * recomputes each output maximum from the definition, traits, modifiers and special states. Other
 * helpers turn pixel offsets into world positions and hand out numbered front and inner standing
 * slots. Many side effects are skipped while a save game is loading.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Cat.Localization;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
    public bool DEBUG_CONSTRUCTION = false;

    /// <summary>
    /// Building debugging for worker assignment reuses the verbose action flag instead of having
    /// its own switch.
    /// </summary>
    public static bool DEBUG_PIPO_ASSIGNMENT
    {
        get { return PERFORM_ACTION_VERBOSE; }
    }

    public BuildingFeedback feedback;

    /// <summary>
    /// This is read from the shared debug config on every access, so toggling the config takes
    /// effect at once.
    /// </summary>
    public static bool DEBUG_DAMAGE
    {
        get { return DConfig.I.debugBuildingDamage; }
    }

    public GameElementInfoUI infoUI;

    public BuildingDefinition definition;
    public MapTerrain terrain;

    public bool activated = false;

    /// <summary>
    /// SetWeWantActivated sets this. EnterStatePlanning also sets it to true when planning is not
    /// separated from worker assignment.
    /// </summary>
    public bool _weWantThisActivated = false;
    public bool _wePreferredItActivatedThisTurn = false;
    public bool _weAutoRemovedWorker = false;
    /// <summary>
    /// EnterStateBuilt sets this to true each time the building enters the Built state.
    /// </summary>
    public bool _notifyJustBuilt = false;

    public bool _wasActivatedLastTurn = false;

    /// <summary>
    /// The UID lives in saveData so it persists. ResetState swaps in a fresh saveData, so a UID
    /// registered before a reset is discarded.
    /// </summary>
    public int UID { get { return saveData.UID; } }
    /// <summary>
    /// This draws a new UID and stamps the definition ID into save data, so definition must be set
    /// before calling it.
    /// </summary>
    public void RegisterUID()
    {
        saveData.UID = UIDs.Get();
        saveData.DefID = definition.ID;
    }

    /// <summary>
    /// Change this only through SetState, which runs the exit and enter handlers and notifies the
    /// buildings handler.
    /// </summary>
    public BuildingState state = BuildingState.None;

    public int currentExchangeId = 0;
    public bool blockedProduction = false;
    public bool halvedProduction = false;


    public bool allPipsBlocked = false;

    public int CurrentProductionStage = 0;
    /// <summary>
    /// ActionTurnsLeft and StagesLeftToBuild measure build progress as the distance from this value
    /// to MaxBuildingStage.
    /// </summary>
    public int CurrentBuildingStage { get; private set; }
    public int TargetBuildingStage { get; private set; }

    /// <summary>
    /// This is the baseline for RecomputeMaxHipoints. Changes in maximum hitpoints are measured
    /// against it and passed on to the current hitpoints.
    /// </summary>
    private int prevMaxHitpoints = 0;



    public int loadedInputCreatureUID = 0;
    public Creature InputCreature { get; private set; }
    public void ClearInputCreature() { InputCreature = null; }
    public bool HasInputMachine() { return InputCreature != null && InputCreature.IsMachine; }

    public int[] loadedWorkerSequentialIDs = new int[0];
    public int[] loadedTargetCreatureUIds { get { return saveData.TargetCreatureUIDs; } }

    public BuildingDefinition actionBuildingDef = null;

    public bool HasActionAssigned { get { return ActionChoice.HasAction(); } }
    /// <summary>
    /// The action choice is stored in saveData, so it persists with the save and is reset when
    /// ResetState replaces saveData.
    /// </summary>
    public ActionChoice ActionChoice { get { return saveData.actionChoice; } set { saveData.actionChoice = value; } }
    public bool WillPerformSpecialAction { get { return ActionChoice.HasSpecialAction(); } }
    public bool HasActionTurnsLeft { get { return ActionTurnsLeft > 0; } }
    /// <summary>
    /// Build actions count the stages still to build, Use counts production stages left, and
    /// parametric actions use their own counter. Anything else counts as 0. For example, with
    /// MaxBuildingStage 3 and CurrentBuildingStage 1, a build action reports 2.
    /// </summary>
    public int ActionTurnsLeft
    {
        get
        {
            if (ActionUtils.IsBuildAction(ActionChoice.action)) return StagesLeftToBuild;
            if (ActionChoice.action == WorkAction.Use) return ProductionStagesLeft;
            if (ActionChoice.HasParametricAction()) return ActionChoice.remainingTurns;
            return 0;
        }
    }

    /// <summary>
    /// This holds the machine creature placed at this building. HasMachine, AddMachine and
    /// RemoveMachine manage it.
    /// </summary>
    private Creature producedCreature = null;

    public Resource[] outputResources;
    public Resource[] inputResources;

    private bool isPresent;

    private int startExchangeId = 0;

    public bool HasMachine() { return producedCreature != null; }

    /// <summary>
    /// The machine is parented here and then moved to the definition's machine slot. That slot is
    /// added to the position as is, without the pixel-to-world conversion used by the other
    /// offsets.
    /// </summary>
    public void AddMachine(Creature c)
    {
        producedCreature = c;
        PlaceHere(c.gameObject);
        c.SetPos(transform.position + (Vector3)definition.producedMachineSlot);

    }
    /// <summary>
    /// This hands back the stored machine and clears the slot. If no machine is held, it returns
    /// null.
    /// </summary>
    public Creature RemoveMachine()
    {
        Creature toRet = producedCreature;
        producedCreature = null;
        return toRet;
    }

    public int NCurrentOutputs { get { return outputResources.Length; } }
    public int NCurrentInputs   { get { return inputResources.Length; }  }

    /// <summary>
    /// Crop buildings count as present while ruined or under construction. When both
    /// future-abandonment flags are on, a building whose action is Dismantle already counts as
    /// absent. Otherwise the stored presence flag decides.
    /// </summary>
    public bool Present
    {
        get
        {
            if (HasTrait(Game.I.traitsHandler.CropTrait))
            {
                if (IsRuined || IsWip)
                {
                    return true;
                }
            }
            if (ALLOW_CHECK_FUTURE_ABANDONED && CHECK_FOR_FUTURE_ABANDONED && ActionChoice.action == WorkAction.Dismantle) {
                return false;
            }
            return isPresent;
        }
    }

    /// <summary>
    /// This is true only for Scales production, and never when scales are treated like products.
    /// Under the easier mechanics it follows Activated. Otherwise it needs the maximum production
    /// stage to be reached.
    /// </summary>
    private bool OutScalesActivated
    {
        get
        {
            if (!IsOfProductionType(ProductionType.Scales)) return false;
            if (GConfig.I.scalesLikeProducts) return false;
            if (!GConfig.I.easierScalesMechanics)
                return HasReachedMaxProductionStage();
            return Activated;
        }
    }
    private bool OutTraitsActivated
    {
        get
        {
            return IsOfProductionType(ProductionType.ElderTraits) && HasReachedMaxProductionStage();
        }
    }

    /// <summary>
    /// Each frame this keeps the smoke effect at its configured spot and highlights related
    /// creatures while the building is hovered.
    /// </summary>
    public void Update()
    {
        ContinuousCheck();
        if (IsBeingHovered())
        {
            HighlightRelatedCreatures(true);
        }
    }

    /// <summary>
    /// This returns null when the definition declares no outputs or no output array entries exist.
    /// </summary>
    public ResourceType GetOutputResourceType(int seqIndex)
    {
        if (!definition.HasAnyOutputResources()) return null;
        if (outputResources.Length == 0) return null;
        return outputResources[seqIndex].type;
    }

    /// <summary>
    /// Yields trait definitions only for ElderTraits buildings that are activated and have reached
    /// their maximum production stage. Only the outputs that are elder traits are yielded.
    /// </summary>
    public IEnumerable<TraitDefinition> EnumerateProducedActiveTraits()
    {
        if (!IsOfProductionType(ProductionType.ElderTraits)) yield break;
        if (Activated && OutTraitsActivated)
        {
            for (int i = 0; i < outputResources.Length; i++)
            {
                var res = outputResources[i];
                if (res.IsElderTrait())
                {
                    yield return res.type.TraitDef;
                }
            }
        }
    }

    /// <summary>
    /// An action-specific logic object, when one exists for this action and parameter, decides
    /// alone. Otherwise Use needs the pip to be able to work inside, Growth needs it to be able to
    /// procreate inside, and every other action needs a handyman.
    /// </summary>
    public bool CanWorkHere(Pipo pipo, WorkAction workAction, int param = 0)
    {
        var logic = ActionLogicFor(workAction, param);
        if (logic != null) return logic.CanPipPerformActionInBuilding(pipo);
        switch (workAction)
        {
            case WorkAction.Use: return pipo.CanWorkInside(this);
            case WorkAction.Growth: return pipo.CanProcreateInside(this);
            default: return pipo.IsHandyman;
        }
    }

    bool _hovered;

    public BuildingType BuildingType { get { return definition.buildingType1; } }

    #region RESOURCES


    /// <summary>
    /// The build cost and MaxBuildingStage both come from the Build action's cost query, so they
    /// stay consistent with each other.
    /// </summary>
    public List<Resource> BuildCost
    {
        get
        {
            return ActionLogicFor(WorkAction.Build).Cost(true).Resources;
        }
    }
    public int MaxBuildingStage
    {
        get
        {
            return ActionLogicFor(WorkAction.Build).Cost(true).Turns;
        }
    }

    public int CurrentHitpoints { get { return saveData.CurrentHitPoints; } set { saveData.CurrentHitPoints = value; } }
    public int MaxHitpoints { get { return RecomputeMaxHipoints(); } }
    /// <summary>
    /// Maximum hitpoints are the definition value, plus trait bonuses, filtered by the terrain.
    /// Unless refreshMaxOnly is set or a game is loading, the change since the last call is added
    /// to the current hitpoints, clamped to [0, max]. For example, prev max 10, current 7 and new
    /// max 12 give delta 2, so current becomes 9. Because the baseline starts at 0, the first such
    /// call adds the full maximum.
    /// </summary>
    public int RecomputeMaxHipoints(bool refreshMaxOnly = false)
    {
        int maxHitpoints = definition.Hitpoints;
        maxHitpoints += definition.ValueFromTraits<HitpointsBonus_BuildingTrait>();
        terrain.FilterMaxHitpoints(ref maxHitpoints);

        int delta = maxHitpoints - prevMaxHitpoints;
        // While loading, saved hitpoints are kept, but the baseline below is still updated, so
        // later changes are measured from the loaded maximum.
        if (!refreshMaxOnly && !Game.I.IsCurrentlyLoading)
        {
            int previousHitpoints = CurrentHitpoints;
            CurrentHitpoints = Mathf.Clamp(CurrentHitpoints + delta, 0, maxHitpoints);
            if (CurrentHitpoints != previousHitpoints) { Print($"CHANGED CURRENT from {previousHitpoints} to {CurrentHitpoints} prevMax: {prevMaxHitpoints} Max: {maxHitpoints} current: {CurrentHitpoints} delta: {delta}"); }
        }
        prevMaxHitpoints = maxHitpoints;

        return maxHitpoints;

    }
    /// <summary>
    /// Reading MaxHitpoints runs RecomputeMaxHipoints. Each of these checks can therefore adjust
    /// CurrentHitpoints as a side effect.
    /// </summary>
    public bool IsDamaged { get { return IsBuilt && CurrentHitpoints < MaxHitpoints; } }
    public bool IsUndamaged { get { return CurrentHitpoints == MaxHitpoints; } }
    /// <summary>
    /// A building counts as ruined at zero hitpoints only once built, or whenever it is explicitly
    /// in the Ruins state.
    /// </summary>
    public bool IsRuined { get { return (CurrentHitpoints == 0 && IsBuilt) || IsState(BuildingState.Ruins); } }
    public int CurrentDamage { get { return MaxHitpoints - CurrentHitpoints; } }
    public int StagesLeftToBuild
    {
        get
        {
            return MaxBuildingStage - CurrentBuildingStage;
        }
    }

    /// <summary>
    /// This indexes the definition's exchange list with currentExchangeId. ResetState sets that
    /// index back to 0.
    /// </summary>
    public ResourceExchange CurrentExchange
    {
        get { return definition.AvailableResourceExchangesList.Item[currentExchangeId]; }
    }



    #endregion



    #region GETTERS

    public MapTerrain Terrain
    {
        get
        {
            return terrain;
        }
    }

    public MapTerrain GetTerrain()
    {
        return terrain;
    }

    private float WipStagePeriod
    {
        get { return FlowConfig.I.wipStagePeriod; }
    }

    private float WorkTimeMax { get { return Game.I.passTurnController.WorkTimeMax; } }

    #endregion

    #region SETTERS

    /// <summary>
    /// Initialise runs after the definition is assigned. A fresh, non-loading building then starts
    /// at full hitpoints, while a loaded one keeps its saved value.
    /// </summary>
    public void SetDefinition(BuildingDefinition definition)
    {
        this.definition = definition;
        Initialise();
        if (!Game.I.IsCurrentlyLoading)
        {
            CurrentHitpoints = MaxHitpoints;
        }
    }


    public void SetTerrain(MapTerrain t)
    {
        terrain = t;
    }

    public void SetWeWantActivated(bool choice)
    {
        _weWantThisActivated = choice;
    }
    #endregion

    #region HELPERS GETTERS

    /// <summary>
    /// Each slot moves by a fixed pixel delta from the configured base before conversion to world
    /// units. For example, slot 2 sits at base + 2 × delta.
    /// </summary>
    public Vector3 GetResourceStackPosition(int iSlot)
    {
        return transform.position + (Vector3) ViewGrid.PixelToWorld(GConfig.I.resStackPos + GConfig.I.resStackPosDelta * iSlot);
    }

    public Vector3 GetEntrancePosition()
    {
        return transform.position + (Vector3)ViewGrid.PixelToWorld(definition.entranceOffset);
    }

    public Vector3 GetWaitFrontPosition(int slotIndex)
    {
        return transform.position + (Vector3)ViewGrid.PixelToWorld(GConfig.I.waitFrontPosition + GConfig.I.waitFrontSlotDelta*slotIndex);
    }

    public Vector3 GetMiddleFrontPosition()
    {
        return transform.position + new Vector3(0, -0.3f, 0);
    }


    public Vector3 GetWIPFrontPosition(int slotIndex)
    {
        return transform.position + (Vector3) ViewGrid.PixelToWorld(GConfig.I.wipFrontPosition + GConfig.I.wipFrontSlotDelta*slotIndex);
    }
    public Vector3 GetMidFrontPosition(int slotIndex)
    {
        return transform.position + (Vector3)ViewGrid.PixelToWorld(GConfig.I.midFrontPosition + GConfig.I.midFrontSlotDelta * slotIndex);
    }

    /// <summary>
    /// During construction, planning or repair, workers wait at the construction front slots.
    /// Otherwise they use the definition's wait offset.
    /// </summary>
    public Vector3 GetWorkWaitPosition(int slotIndex)
    {
        if (IsInBuildup) return GetWIPFrontPosition(slotIndex);
        return GetWaitOffsetPos(slotIndex);
    }
    /// <summary>
    /// Planned and Repair count as buildup here. The _NoPlanned variant leaves out the Planned
    /// state.
    /// </summary>
    public bool IsInBuildup { get { return state == BuildingState.WIP || state == BuildingState.Planned || ActionChoice.action == WorkAction.Repair; } }
    public bool IsInBuildup_NoPlanned { get { return state == BuildingState.WIP || ActionChoice.action == WorkAction.Repair; } }

    /// <summary>
    /// During buildup this uses the construction front. A definition with no work offsets falls
    /// back to the wait front slots.
    /// </summary>
    public Vector3 GetWorkActionPosition(int slotIndex)
    {
        if (IsInBuildup) return GetWIPFrontPosition(slotIndex);
        if (definition.workOffsets.Length == 0) return GetWaitFrontPosition(slotIndex);
        return GetWorkOffsetPos(slotIndex);
    }

    /// <summary>
    /// The worker's position in workerPips chooses the offset set. Indexes 1 to 3 map to
    /// workOffsets2 to workOffsets4. Index 0, a worker not in the list (-1) and anything higher use
    /// workOffsets. An empty set falls back to two points 10 pixels either side.
    /// </summary>
    public Vector2[] GetWorkOffsets(Worker worker )
    {
        if (IsInBuildup) return GConfig.I.wipWorkOffsets;
        int workerIndex = workerPips.IndexOf(worker);
        Vector2[] offsets;
        switch (workerIndex)
        {
            case 1: offsets = definition.workOffsets2; break;
            case 2: offsets = definition.workOffsets3; break;
            case 3: offsets = definition.workOffsets4; break;
            default: offsets = definition.workOffsets; break;
        }
        if (!offsets.HasElements())
        {
            Debug.LogWarning("Could not find work offsets for " + definition.name + " at index " + workerIndex+". Using default ones.");
            offsets = new Vector2[] { new Vector2(-10, 0), new Vector2(10, 0) };
        }
        return offsets;
    }

    public Vector2 ApplyWorkOffset(Vector2 offset)
    {
        return transform.position + (Vector3)ViewGrid.PixelToWorld(offset);
    }


    #endregion

    #region POSITION MANAGEMENT HELPERS
    /// <summary>
    /// Front and inner standing spots are tracked separately, with up to five of each.
    /// </summary>
    private const int MAX_POS_SLOTS = 5;
    private bool[] occupiedPosSlotIndices = new bool[MAX_POS_SLOTS];
    private bool[] occupiedInnerIndices = new bool[MAX_POS_SLOTS];

    /// <summary>
    /// With no offsets the building's own position is returned. An index past the end logs a
    /// warning and reuses the first offset.
    /// </summary>
    public Vector2 GetWorkOffsetPos(int offsetIndex)
    {
        if (!definition.workOffsets.HasElements())
        {
            return transform.position; 
        }
        else
        {
            if (offsetIndex >= definition.workOffsets.Length)
            {
                Debug.LogWarning($"Building {name} has no work offset at index {offsetIndex}");
                return transform.position + (Vector3)ViewGrid.PixelToWorld(definition.workOffsets[0]);
            }
            return transform.position + (Vector3)ViewGrid.PixelToWorld(definition.workOffsets[offsetIndex]);
        }
    }

    private Vector2 GetWaitOffsetPos(int offsetIndex)
    {
        // A zero wait offset means the definition has none, so the indexed front wait slots are
        // used instead.
        if (definition.workWaitOffset == Vector2.zero) return GetWaitFrontPosition(offsetIndex);

        return transform.position + (Vector3)ViewGrid.PixelToWorld(definition.workWaitOffset);
    }

    /// <summary>
    /// This claims the lowest free slot of the requested kind and returns its index. It returns -1
    /// when all five are taken.
    /// </summary>
    public int OccupyPosSlot(OccupySlotType slotType)
    {
        bool[] indices = null;
        switch (slotType)
        {
            case OccupySlotType.Front: indices = occupiedPosSlotIndices; break;
            case OccupySlotType.Inner: indices = occupiedInnerIndices; break;
        }
        for(int i = 0;i<indices.Length;i++)
        {
            if (indices[i] == false)
            {
                indices[i] = true;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Out-of-range indices are logged and ignored, including the -1 that OccupyPosSlot returns
    /// when full.
    /// </summary>
    public void FreePosSlot(int index, OccupySlotType slotType)
    {
        bool[] indices = null;
        switch (slotType)
        {
            case OccupySlotType.Front: indices = occupiedPosSlotIndices; break;
            case OccupySlotType.Inner: indices = occupiedInnerIndices; break;
        }
        if (index >= indices.Length || index < 0)
        {

            Debug.LogError($"FREEING {index} but we have {indices.Length}");
            return;
        }

        indices[index] = false;
    }

    #endregion

    #region STATE MANAGEMENT

    /// <summary>
    /// This returns the building to a blank None state. Workers, targets, stages, special states,
    /// exchange choice and slot occupancy are cleared, and saveData is replaced, which also resets
    /// UID, hitpoints and action choice.
    /// </summary>
    protected virtual void ResetState()
    {
        // Switching to None first runs the current state's exit handler and clears the action
        // while the old save data is still in place.
        SetState(BuildingState.None);

        activated = false;
        workerPips.Clear();
        hasBookedWorkers = false;
        targetCreatures.Clear();

        CurrentBuildingStage = 0;
        TargetBuildingStage = CurrentBuildingStage;

        _hovered = false;

        SSComponent.ResetState(this, definition);

        currentExchangeId = 0;
        IsAnimatingWork = false;

        saveData = new BuildingSaveData();
        firstTime = true;
        builtAlready = false;

        occupiedPosSlotIndices = new bool[MAX_POS_SLOTS];
        occupiedInnerIndices = new bool[MAX_POS_SLOTS];
    }

    #region STATE PLANNING

    /// <summary>
    /// Entering planning registers the building with the buildings handler.
    /// </summary>
    protected void EnterStatePlanning()
    {
        Game.I.buildingsHandler.AddBuilding(this);
        if (!PLAN_SEPARATE_FROM_WORKER)
        {
            _weWantThisActivated = true;
        }
        feedback.EnterStatePlanning();
        
    }

    protected void ExitStatePlanning()
    {
        feedback.ExitStatePlanning();

    }
    #endregion

    #region STATE UPCOMING
    /// <summary>
    /// A planned building is reset to build stage 0 before its feedback is shown.
    /// </summary>
    protected void EnterStatePlanned()
    {
        ForceBuildingStage(0);
        feedback.EnterStatePlanned();
    }

    public void ExitStatePlanned()
    {
        feedback.ExitStatePlanned();
    }
    #endregion

    #region STATE CURRENT UPGRADING

    /// <summary>
    /// Construction starts at full hitpoints, except while loading, when saved hitpoints are kept.
    /// </summary>
    private void EnterStateWip()
    {
        if (!Game.I.IsCurrentlyLoading)
        {
            CurrentHitpoints = MaxHitpoints;
        }
        feedback.EnterStateWip();
    }

    private void ExitStateWip()
    {
        feedback.ExitStateWip();
    }
    #endregion

    #region STATE 3 COMPLETE

    private FXSmoke smokeFX = null;
    private GameObject activeFXGo = null;

    /// <summary>
    /// The smoke effect is created once and reused. It is only created when the definition gives a
    /// smoke position and a positive rate. The active effect is cleared and spawned again on each
    /// call and starts stopped.
    /// </summary>
    private void SetupFXs()
    {
        if (definition.smokePosition != Vector2.zero && definition.smokeRate >0)
        {
            if (smokeFX == null)
            {
                smokeFX = Game.I.specialFXHandler.SpawnFX(Game.I.specialFXHandler.smokeEffectFX).GetComponent<FXSmoke>();
                smokeFX.transform.SetParent(this.transform);
            }
            // The pixel size converts the pixel position to world units.
            smokeFX.transform.localPosition = definition.smokePosition * ViewGrid.PIXEL_SIZE;
            
            smokeFX.SetSmokeParameters(definition.smokeRate, definition.smokeGradient);
        }

        ClearFX();
        if (definition.ActiveFX != null)
        {
            activeFXGo = Game.I.specialFXHandler.SpawnFX(definition.ActiveFX);
            TransformUtils.AssignParent(activeFXGo.transform, transform);
            activeFXGo.transform.localPosition = new Vector3(0, 0, -0.01f);
            activeFXGo.GetComponent<SpecialFX>().Stop();
        }
    }
    /// <summary>
    /// Reapplied every frame, so the smoke follows any change to the definition's smoke position.
    /// </summary>
    private void ContinuousCheck()
    {
        if (smokeFX != null)
        {
            smokeFX.transform.localPosition = definition.smokePosition * ViewGrid.PIXEL_SIZE;
        }
    }
    /// <summary>
    /// Limits the built analytics event to the first time the building becomes Built. ResetState
    /// clears this flag.
    /// </summary>
    bool builtAlready = false;

    /// <summary>
    /// Becoming built makes the building present, sets up effects and refreshes production.
    /// </summary>
    protected virtual void EnterStateBuilt()
    {
        SetupFXs();
        SetPresenceState(true, true);
        _notifyJustBuilt = true;

        // Handler notification and built feedback are skipped while loading.
        if (!Game.I.SaveGameData.CurrentlyLoading)
        {
            Game.I.buildingsHandler.HandleBuiltBuilding(this);
            feedback.EnterStateBuilt();
        }
        if (!(this is BuildingDwelling))
        {
            feedback.HideOutResourcePopUps();
        }
        feedback.RefreshProduction();

        // Self-depleting instant bonuses get their cap set directly. Other self-depleting
        // buildings run the refill check.
        if (definition.IsSelfDepleting)
        {
            if (isInstantBonus)
            {
                saveData.Cap = definition.DepletionCap;
            }
            else
            {
                CheckCapRefilling(true);
            }
        }
        // Pavement is created automatically only where the trait would not allow building on this
        // terrain without pavement.
        if (BuildingPlacementHandler.PAVEMENT_MERGE_BUILD && definition.CanAutoBuildPavement && !definition.buildableTrait.CanBuildOn_IgnorePavements(terrain))
        {
            AutoCreatePavement(definition, terrain);
        }

        if (definition.HasMultipleExchanges() && !definition.IsDwelling())
        {
            Game.I.instructionsHandler.UnlockHint("BuildingExchanges");
        }


        if (!builtAlready && !Game.I.SaveGameData.CurrentlyLoading)
        {
            AnalyticsHelper.Send("building_built", new Dictionary<string, object>{{"buildingDef", definition.name}}, true);
        }
        builtAlready = true;


    }

    protected virtual void ExitStateBuilt()
    {
        feedback.ExitStateBuilt();
    }
    /// <summary>
    /// Dismantling lowers the target build stage to 0, so construction runs backwards.
    /// </summary>
    public void Action_Dismantle()
    {
        RetractToTargetBuildingStage(0);
        feedback.EnterStateDismantling();
    }
    #endregion

    #region STATE RUIN
    /// <summary>
    /// Ruins remove the building's presence and reset hitpoints and both stages to 0. They also
    /// clear special states and evict all workers and placed contents. The hint and message appear
    /// only for buildings that are not planted and not tasks.
    /// </summary>
    protected virtual void EnterStateRuins()
    {
        SetPresenceState(false, true);
        CurrentHitpoints = 0;
        CurrentBuildingStage = 0;
        TargetBuildingStage = 0;
        if (!definition.IsPlanted && !definition.IsTask() && !Game.I.IsQuitting)
        {
            Game.I.instructionsHandler.UnlockHint("Build_ruins");
        }
        ClearSpecialStates();

        feedback.EnterStateRuins();
        RemoveAllWorkers(false, true);
        RemoveAllPlacedInside();

        if (!definition.IsPlanted && !definition.IsTask())
        {
            ShortMessageGUI.AddMessage(LocalizationEngine.GetText("msg_building_ruins", definition.GetPrettyName()), definition, this, true);
        }
    }

    protected void ExitStateRuins()
    {
        feedback.ExitStateRuins();
    }

    #endregion
    #endregion

    #region STATE HELPERS

    public bool IsState(BuildingState state)
    {
        return this.state == state;
    }
    /// <summary>
    /// NeedsRefresh is set even when the state does not change. For a real change, the old state's
    /// exit handler runs, then the new state is stored, then the action is optionally cleared, then
    /// the enter handler runs. The enter handler therefore already sees the new state.
    /// </summary>
    public void SetState(BuildingState state, bool clearAction = true)
    {
        NeedsRefresh = true;
        if (state == this.state) return;
        ExitState(this.state);
        this.state = state;
        if (clearAction)
        {
            ClearAction();
        }
        EnterState(state);
        // Handler notifications are held back during loading.
        if (!Game.I.IsCurrentlyLoading)
        {
            Game.I.buildingsHandler.HandleBuildingStatusChange();
            Game.I.buildingsHandler.HandleBuildingChangedState(this, state);
        }
    }

    /// <summary>
    /// None has no enter or exit handler.
    /// </summary>
    private void EnterState(BuildingState state)
    {
        switch (state)
        {
            case BuildingState.Built:
                EnterStateBuilt();
                break;
            case BuildingState.WIP:
                EnterStateWip();
                break;
            case BuildingState.Planning:
                EnterStatePlanning();
                break;
            case BuildingState.Planned:
                EnterStatePlanned();
                break;
            case BuildingState.Ruins:
                EnterStateRuins();
                break;
        }
    }

    private void ExitState(BuildingState state)
    {
        switch (state)
        {
            case BuildingState.Built:
                ExitStateBuilt();
                break;
            case BuildingState.WIP:
                ExitStateWip();
                break;
            case BuildingState.Planning:
                ExitStatePlanning();
                break;
            case BuildingState.Planned:
                ExitStatePlanned();
                break;
            case BuildingState.Ruins:
                ExitStateRuins();
                break;
        }



    }

    /// <summary>
    /// This acts only on a real transition. With optimizeDuringLoad set during loading, the flag
    /// changes but trait activation and the distance and border recomputation are skipped.
    /// </summary>
    private void SetPresenceState(bool newIsPresent, bool optimizeDuringLoad = false)
    {
        if (this.isPresent && !newIsPresent)
        {
            isPresent = false;
            if (!optimizeDuringLoad || !Game.I.IsCurrentlyLoading)
            {
                OnPresenceOff();
                Game.I.BuildingPlacementHandler.RecomputeDistances();
                Game.I.mapController.RefreshReachableBorders(false, false, true);
            }
        }
        else if (!this.isPresent && newIsPresent)
        {
            isPresent = true;
            if (!optimizeDuringLoad || !Game.I.IsCurrentlyLoading)
            {
                // Research enabling is checked only when a building appears, not when it
                // disappears.
                Game.I.researchHandler.CheckResearchEnabling();
                OnPresenceOn();
                Game.I.BuildingPlacementHandler.RecomputeDistances();
                Game.I.mapController.RefreshReachableBorders(false, false, true);
            }
        }

    }

    /// <summary>
    /// Resources this building could produce are registered. Then every static and dynamic trait is
    /// activated.
    /// </summary>
    private void OnPresenceOn()
    {
        Game.I.resourcesHandler.HandleCouldProduceFrom(this);
        NeedsRefresh = true;
        Game.I.buildingsHandler.HandleBuildingStatusChange();

        foreach(var tr  in definition.AllTraits.r)
        {
            tr.Activate();
        }
        
        foreach(var kvp in DynamicTraits.Pairs)
        {
            kvp.ptr.Activate();
        }
        
    }
    /// <summary>
    /// This undoes OnPresenceOn by deactivating every static and dynamic trait.
    /// </summary>
    private void OnPresenceOff() {

        NeedsRefresh = true;
        foreach (var tr in definition.AllTraits.r)
        {
            tr.Deactivate();
        }

        foreach (var kvp in DynamicTraits.Pairs)
        {
            kvp.ptr.Deactivate();
        }
    }
    #endregion

    #region PRODUCTION
    /// <summary>
    /// Each output maximum is rebuilt from the definition value in this order: dynamic traits,
    /// terrain traits, per-type and per-tag additive modifiers, halving, then multiplicative
    /// special-state bonuses. The result is rounded up. For example, base 3 with a +1 modifier
    /// becomes 4, halving gives 2, a 0.25 bonus gives 2.5, and the stored maximum is 3.
    /// </summary>
    public void UpdateOutputResources()
    {
        if (outputResources == null)
        {
            if (BuildingDefinition.DEBUG_OUT_RESOURCE_COMPOSITION) Debug.Log(name + ": " + "Not updating Output as resources are null.");
            return;
            
        }
        
        var DEBUG = BuildingDefinition.DEBUG_OUT_RESOURCE_COMPOSITION;
        // The previous maximums are kept in output order so RefreshReservedValues can compare
        // them.
        if (FIX_ENHANCERS) { previousResOutputs.Clear(); }
        for (int i = 0; i < outputResources.Length; i++)
        {
            if (FIX_ENHANCERS) { previousResOutputs.Add(outputResources[i].max); }
            float val = definition.GetOutputResourcesValue(terrain, out bool canProduce, currentExchangeId, i,true);

            // An output that cannot be produced is set to 0. A current Use assignment is then
            // dropped, unless a placement position is being chosen.
            if (!canProduce)
            {
                outputResources[i].max = 0;

                if (!Game.I.BuildingPlacementHandler.IsChoosingPosition() && ActionChoice.HasAsCurrentAction(WorkAction.Use))
                {
                    AutoRemoveAssignment(false);
                }

                continue;
            }

            
            FilterByAllDynamicTraits(outputResources[i], ref val, true);
            FilterByTerrainTraits(outputResources[i], ref val);

            {
                var prevFloat = val; 
                if (resModifiersDict.ContainsKey(outputResources[i].type))
                {

                    val += resModifiersDict[outputResources[i].type];
                }
                var curFloat = val;
                if (DEBUG && prevFloat != curFloat) { Cat.Debug.Log($"{name} out from {prevFloat} to {curFloat} due to res modifier"); }
            }
            {
                var prevFloat = val;
                // Every trait tag the resource type carries adds its modifier, so several matching
                // tags add up.
                foreach (var key in resTagModifiersDict.Keys)
                {
                    if (outputResources[i].type.HasTrait(key))
                    {
                        val += resTagModifiersDict[key];
                    }
                }
               
                var curFloat = val;
                if (DEBUG && prevFloat != curFloat) { Cat.Debug.Log($"{name} out from {prevFloat} to {curFloat} due to res TAG modifier"); }
            }

            {
                var prevFloat = val;
                // Halving comes after the additive modifiers. The bonuses below multiply the
                // halved value.
                if (halvedProduction)
                {
                    val /= 2;
                }
                var curFloat = val;
                if (DEBUG && prevFloat != curFloat) { Cat.Debug.Log($"{name} out from {prevFloat} to {curFloat} due to halved production"); }
            }


            {
                // Bonuses compound. For example, states with 0.5 and 0.2 multiply the value by 1.5
                // × 1.2 = 1.8.
                foreach (var state in SSComponent.SpecialStates)
                {
                    if (state.bssDef.productionBonus > 0)
                    {
                        var prevFloat = val;
                        val *= (1 + state.bssDef.productionBonus);
                        var curFloat = val;
                        if (DEBUG && prevFloat != curFloat) { Cat.Debug.Log($"{name} out from {prevFloat} to {curFloat} due to {state.bssDef.name}"); }
                    }
                }
            }

            outputResources[i].max = Mathf.CeilToInt(val);

        }


        ComputeCurrentOutputResourceValue();
        ComputeCurrentInputResourceValue();

        feedback.UpdateProductionOutput();

        if (FIX_ENHANCERS) { RefreshReservedValues(previousResOutputs); }
        // A planted building one stage before its maximum gets one extra entry of 4 of the
        // good-nature gem, added only if none exists yet. At any other stage that entry is
        // removed.
        if (Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.BonusOnPlantGrowth) && definition.IsPlanted)
        {
            if (CurrentBuildingStage == MaxBuildingStage - 1)
            {
                if (SpecialElderGeneratedResources.All(x => x.Resources[0].type.ID != GoodNatureGem.ID))
                {
                    var res = new Resource(GoodNatureGem, 4);
                    var list = new List<Resource>() { res };
                    var workAction = WorkAction.Execution;
                    SpecialElderGeneratedResources.Add(new Building.WorkResList() { Resources = list, WorkAction = workAction});
                }
            }
            else
            {
                SpecialElderGeneratedResources.RemoveWhere(x=>x.Resources[0].type.ID==GoodNatureGem.ID);
            }
        }
        if (Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.MalusOnAnimalDeath))
        {
            var dwelling = this as BuildingDwelling;
            if (dwelling != null)
            {
                // Each hungry animal adds 5. The entry is added only when absent, so its amount is
                // fixed when it is first added.
                var hungerAnimals = 0;
                foreach(var creature in dwelling.DwellingCreatures)
                {
                    if(creature.definition.isAnimal && creature.HasSpecialState(Game.I.specialStatesHandler.HungryCSS))
                    {
                        hungerAnimals += 5;
                    }
                }
                if(hungerAnimals > 0)
                {
                    if (SpecialElderGeneratedResources.All(x => x.Resources[0].type.ID != Creature.deadSerenityGem.type.ID))
                    {
                        var res = new Resource(Creature.deadSerenityGem.type, hungerAnimals);
                        var list = new List<Resource>() { res };
                        var workAction = WorkAction.Execution;
                        SpecialElderGeneratedResources.Add(new Building.WorkResList() { Resources = list, WorkAction = workAction });
                    }
                }
                else
                {
                    SpecialElderGeneratedResources.RemoveWhere(x => x.Resources[0].type.ID == Creature.deadSerenityGem.type.ID);
                }
            }
        }
    }

    /// <summary>
    /// For Use gain lists, each resource maximum is compared by index with the saved previous
    /// outputs. If any differs, every previous amount is removed from the global stock and the
    /// current resource is added again.
    /// </summary>
    private void RefreshReservedValues(List<int> prevResOutputs)
    {
        foreach(var resList in GainingResLists)
        {
            if(resList.WorkAction == WorkAction.Use)
            {
                bool respChanged = false;
                for(int i = 0; i < resList.Resources.Count; ++i)
                {
                    if(resList.Resources[i].max != prevResOutputs[i])
                    {
                        respChanged = true;
                    }
                }
                if (respChanged)
                {
                    Debug.LogError("RESOURCES CHANGED FOR " + name, gameObject);
                    for(int i = 0; i < resList.Resources.Count; ++i)
                    {
                        var res = resList.Resources[i];
                        Game.I.resourcesHandler.Remove(res.type, prevResOutputs[i]);
                        Game.I.resourcesHandler.Add(res, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A cheat flag skips all checks. Otherwise every output must pass the terrain check and then
    /// the dynamic-trait check without changing any values, and the first failure returns false.
    /// With no outputs the result is true.
    /// </summary>
    public bool FulfillsRequirementsForProduction(bool ignorePavements = false, bool verbose = false)
    {
        if (TConfig.I.CheatTraitsFulfilled) { return true; }
        for (int i = 0; i < outputResources.Length; i++)
        {
            if (verbose) { Debug.Log($"Output of {outputResources[i].type} by default: {outputResources[i].max}"); }
            definition.GetOutputResourcesValue(terrain, out bool canProduce, currentExchangeId, i, false,false,ignorePavements);
            if (!canProduce)
            {
                if (verbose)
                {
                    Debug.LogError($"FulfillsRequirementsForProduction {name} does not fulfill TERRAIN requirement for {outputResources[i].type.name}");
                }
                return false;
            }

            float val = 0;
            var fulfilsDynamicTraits = FilterByAllDynamicTraits(outputResources[i], ref val, updateValue: false);
            if (!fulfilsDynamicTraits)
            {

                if (verbose)
                {
                    Debug.LogError($"FulfillsRequirementsForProduction {name} does not fulfill RESOURCE requirement for {outputResources[i].type.name}");
                }
                
                return false;
            }

        }
        return true;
        

    }
    #endregion

    static ResourceType _GoodNatureGem;

    #region WORK
    public bool isWipAdvancing = false;

    #endregion

    private List<Resource> insaneInputResources;

    public MapTerrain selectedWorkTerrain = null;


    private int prevProdStage = -1;
    public bool tryRollbackWithError = false;
    protected bool calledHover;

    /// <summary>
    /// ResetState sets this back to true.
    /// </summary>
    private bool firstTime = true;
    private List<RoadController.RoadEdge> currentRoad = new List<RoadController.RoadEdge>();
    private AffinityTerrain_BuildingTrait extractingTrait;
    private int nCreaturesEntered = 0;
    public bool skipDesaturation = false;
    public bool AdvancingActionsAtMorning = false;
    public bool isInstantBonus = false;
    public bool isAnimatingAction = false;
    /// <summary>
    /// ResetState clears this along with the worker list.
    /// </summary>
    private bool hasBookedWorkers = false;
    public UnityEngine.Sprite TemporaryStateIcon;
}
