using System;
using System.Collections;
using System.Collections.Generic;
using Cat;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
    #region TerrainDependent

    // Generic for all *producing buildings
    protected virtual void ComputeCurrentOutputResourceValue()
    {
        // Output starts from its maximum every time, so values forced on an earlier call do not
        // accumulate.
        for (int i = 0; i < outputResources.Length; i++) {
            outputResources[i].SetToMaximum();
        }

        if (definition.HasCreaturesInsideAsX) {
            for (int i = 0; i < outputResources.Length; i++) {
                Resource resource = outputResources[i];

                ParameterizedTrait trait = null;
                foreach (ParameterizedTrait parTrait in definition.AllTraits.r) {
                    if (parTrait.trait is ProducesX_BuildingTrait) {
                        trait = parTrait;
                        break;
                    }
                }

                // Output becomes the maximum plus the creatures inside times the first ProducesX
                // trait's value. With max 2, 3 creatures and a value of 1, that is 5.
                resource.ForceTo(resource.max + (NPlacedInside * trait.ValueDyn));
            }
        }
    }
    
    private void ComputeCurrentInputResourceValue()
    {
        for (int i = 0; i < inputResources.Length; i++) {
            inputResources[i].SetToMaximum();
        }
        
        if (definition.HasCreaturesInsideAsX) {
            for (int i = 0; i < inputResources.Length; i++) {
                // With creatures inside, each input equals the number of creatures placed inside,
                // not its maximum.
                inputResources[i].ForceTo(NPlacedInside);
            }
        }
    }

    #endregion

    #region Exchange

    /// <summary>
    /// Cycles through the exchanges one step at a time and stops at the first one with positive
    /// output, or when it gets back to the starting id. With 3 exchanges and current id 1 it tries
    /// 2, then 0, then 1. If none is positive, the building ends on the original exchange, which
    /// has been applied again.
    /// </summary>
    public void SelectBestExchangeWhilePlanning()
    {
        if (!definition.HasMultipleExchanges()) {
            return;
        }
        
        if (ProducedOutputIsPositive()) {
            return;
        }

        int oldExchangeId = currentExchangeId;
        int loopStep = 1;
        do {
            IntHelper.Loop(ref currentExchangeId, loopStep, 0, definition.NAvailableResourceExchanges - 1);
            ApplyCurrentProductionExchange(false);
        } while (!ProducedOutputIsPositive() && currentExchangeId != oldExchangeId);
    }

    /// <returns>If the resource was to be filtered out</returns>
    private bool FilterByAllDynamicTraits(Resource res, ref float value, bool updateValue = true) {
        if (!FilterByDynamicTraitsList(res, DynamicTraits, ref value, updateValue)) return false;
        return true;
    }

    private bool FilterByDynamicTraitsList(Resource res, DynamicTraits dTraits, ref float value,
        bool updateValue = true) {
        float newVal = value;
        // Each trait gets the value the previous trait returned, so the order of
        // DynamicTraits.Pairs changes the result.
        foreach (DynamicTraits.TraitPair traitPair in dTraits.Pairs) {
            bool resourceWasInOutput;
            float previousValue = newVal;
            newVal = traitPair.ptr.GetOutputResourcesValue(res.type, newVal, definition, terrain, out resourceWasInOutput);

            // A trait that is required for any output stops the chain here: later traits are not
            // applied. The value is zeroed only when updateValue is true. With updateValue false
            // the method is only a check and never changes value.
            if (traitPair.ptr.RequiredForAnyOutputAtAll_CheckOutputs && !resourceWasInOutput) {
                if (updateValue) value = 0; // Required, not present.
                return false;
            }
            #pragma warning disable CS0162
            if (updateValue && BuildingDefinition.DEBUG_OUT_RESOURCE_COMPOSITION && previousValue != newVal) {
                Cat.Debug.Log($"{name} out from {previousValue} to {newVal} due to trait " +
                           $"{traitPair.ptr.trait.name} lvl {traitPair.ptr.Level}");
            }
            #pragma warning restore CS0162
        }

        if (updateValue) value = newVal;
        return true;
    }

    /// <summary>
    /// The defaults is the actual base-definition of a building. This data is not actually present in the level but is
    /// retrieved from the original assets BuildingDefinition object pertaining to the in-game terrain.
    /// Do not confuse with CurrentOutputResources.
    /// </summary>
    public Resource[] DefaultOutputResources =>
        definition.OutputResources(currentExchangeId, false);

    private void FilterByTerrainTraits(Resource res, ref float value) {
        // Terrain traits are applied one after another on the same value, so each one sees the
        // previous one's result.
        if (definition.IsDwelling()) return; // Dwelling can be built anywhere, do not consider terrain traits.
        for (int i = 0; i < terrain.StaticParTraits.Length; i++) {
            ParameterizedTrait ttrait = terrain.StaticParTraits[i];
            float beforeFilter = value;
            ttrait.FilterResourceDelta(res.type, ref value);
            float afterFilter = value;

            #pragma warning disable CS0162
            if (BuildingDefinition.DEBUG_OUT_RESOURCE_COMPOSITION && beforeFilter != afterFilter) {
                Cat.Debug.Log($"{name} out from {beforeFilter} to {afterFilter} due to terrain trait " +
                          ttrait.trait.name);
            }
            #pragma warning restore CS0162
        }
    }

    #endregion

    #region States

    public void ReassignFeedback(bool firstTime = false)
    {
        // Feedback must be assigned first: InitialiseInOutResources calls feedback.RegenerateMax.
        feedback = Game.I.buildingsHandler.GetBuildingFeedbackForTerrain(terrain);
        InitialiseInOutResources();
        feedback.SetBuilding(this);
        if(!firstTime)
            UpdateOutputResources();
    }

    private void Initialise() {
        // The state is reset and the UID registered before the name is built from that UID.
        ResetState();
        RegisterUID();
        gameObject.name = $"B_{definition.name}_{UID}";
        ReassignFeedback(true);
        if (infoUI == null) {
            infoUI = Game.I.buildingsHandler.GetBuildingInfoUIForTerrain(terrain);
        }
        // The offset is in pixels, so a setting of 64 places the info UI one unit above the
        // building.
        infoUI.SetFollowing(transform, Vector3.up * (ViewGrid.PIXEL_SIZE * GConfig.I.buildingInfoUIOffset));
        infoUI.Hide();
        RefreshTraitsUI();
        infoUI.SetName(definition.GetPrettyName());
        ResetModifiers();
        
        Game.I.onStartPhaseGathering += StartPhaseGathering;
        Game.I.onStartNewDay += StartNewDay;
    }

    public void ConfirmBuildingPresence()
    {
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    private void InitialiseInOutResources() {
        Resource[] outputRes = GetCurrentOutputResourcesFromDefinition();
        // The arrays are rebuilt only when the definition returns resources; otherwise the
        // previous arrays are kept.
        if (outputRes != null) {
            outputResources = new Resource[outputRes.Length];
            for (int i = 0; i < outputRes.Length; i++) {
                outputResources[i] = Resource.Copy(outputRes[i]);
                outputResources[i].SetToMaximum();
            }
        }

        List<Resource> inRes = GetCurrentInputResources(); // this maximises them already
        if (inRes != null) {
            inputResources = new Resource[inRes.Count];
            for (int i = 0; i < inRes.Count; i++) {
                inputResources[i] = Resource.Copy(inRes[i]);
                inputResources[i].SetToMaximum();
            }
        }

        feedback.RegenerateMax();
    }

    #endregion

    #region Turn events

    public virtual void StartPhasePreDay() {
        // The exchange is re-selected only when no production is in progress, except for
        // dwellings, which re-select every day.
        if (CurrentProductionStage == 0 || this is BuildingDwelling) {
            InitialiseCorrectProductionExchange();
        }
        UpdateOutputResources();
        UpdateSpecialStates();
        for (int i = 0; i < definition.AllTraits.r.Count; i++) {
            definition.AllTraits.r[i].SpecificPerTurnLogic();
        }
        for (int i = 0; i < DynamicTraits.Pairs.Count; i++) {
            DynamicTraits.Pairs[i].ptr.SpecificPerTurnLogic();
        }
    }

    public void HandleNewDay() {
        feedback.RefreshProduction(); // so that it foreshadows the next turn
    }

    public void ResetModifiers() {
        modifiersDict[ModifierType.Damage_Resistance] = 0;
        modifiersDict[ModifierType.Road_Mod] = 0;
        modifiersDict[ModifierType.Storage_Mod] = 0;
        resModifiersDict.Clear();
        resTagModifiersDict.Clear();
    }

    public void ApplyTraitModifiers() {
        // Note that the Applys already check if the building is handling them e.g. DwellingTrait creatures inside
        // have applied their own modifiers on BuildingDwelling trait, so we continue that flow through.
        if (TraitsAreActive()) {
            // Traits modify the building only while it is activated or being planned. Save
            // versions up to 104 always apply them.
            if (Activated || state == BuildingState.Planning || VersionChecker.GameUniqueVersion <= 104) {
                for (int i = 0; i < definition.AllTraits.r.Count; i++) {
                    definition.AllTraits.r[i].ApplyModifiers(terrain);
                }

                for (int i = 0; i < DynamicTraits.Pairs.Count; i++) {
                    DynamicTraits.Pairs[i].ptr.ApplyModifiers(terrain);
                }
            }
        }
    }
    
    /// <summary>
    /// A built building or one which is planned (only if it can be built on the current terrain) will run traits.
    /// </summary>
    public bool TraitsAreActive()
    {
        // A planned building runs its traits only on terrain it could be built on.
        return IsBuilt || (IsState(BuildingState.Planning) && CanBuildOnCurrentTerrain());
    }

    protected virtual void StartPhaseGathering() {
        SpecialElderGeneratedResources.Clear(); // Read by feedback too
        if (Config.PRODUCTION_DURING_PASS_TURN) {
            ShouldWeProduceAtFirstTurn();
            return;
        }
    }

    public virtual void StartPhaseAutomaticSpending()
    {
        // Parametric actions re-take each worker every turn. If any worker can no longer work, the
        // whole action is cleared and the method returns. The one exception is a Pipo training a
        // profession that is held back by being picky.
        if (ActionChoice.HasParametricAction())
        {
            for (var i = 0; i < workerPips.Count; i++)
            {
                Worker w = workerPips[i];
                if (!w.IsWorkable())
                {
                    bool letRun = false;
                    if (w.workAction == WorkAction.TrainProfession && (w as Pipo).CannotWorkDueToPicky())
                    {
                        Debug.Log($"Keep doing {w.workAction} for hungry bourgeoises");
                        letRun = true;
                    }
                    if (!letRun)
                    {
                        Debug.LogError($"Wanted worker {w.name} cannot work anymore in {name}! Clear action and return!", w.gameObject);
                        ClearAction();
                        return;
                    }
                }

                // This is inside the worker loop, so task completion is checked once per worker.
                if (saveData.actionChoice.action == WorkAction.Task) {
                    CheckTaskCompletion(true, actionBuildingDef);
                }

                TakeWorker(new ActionAssignment(saveData.actionChoice.action, saveData.actionChoice.param), w);
            }

            return;
        }
        
        // PREVIOUS ACTIVATION STATE
         if (DEBUG_CONSTRUCTION) Print($"Was this activated before? {_wasActivatedLastTurn}");

         if (DEBUG_CONSTRUCTION) Print($"Do we want this to be active? {_weWantThisActivated}");
         
         // DEACTIVATE
         Deactivate(); // this can raise the notification of "lost auto-activation because bla blatoo many workers"
         
         // AUTO REACTIVATION
         bool autoAssignRes = OConfig.Instance.AutoassignFood;
         // For buildings that need workers, the food auto-assign option is overridden. Workers
         // stay only in the middle of multi-stage production, when production is locked, or when
         // auto-locking is always on.
         if (NeedsWorkers()) {
             autoAssignRes = IsInMiddleOfMultiStageProduction            // We don't want to kick them out in the middle of manufactory production, do we?
                             || LockRepeatProduction()                   // If we lock production, workers stick around
                             || OConfig.Instance.AlwaysAutoLockPips;
         }

         bool autoActivate = (autoAssignRes && _weWantThisActivated && CouldWeAutomaticallyActivate());
         if (autoActivate && CanBeActivated()) {
             Activate();
         }

         if (DEBUG_CONSTRUCTION) Print($"Have we auto-activated and assigned the building (i.e. we wanted this to be active and " +
                                       $"now we have everything to activate again)? {autoActivate}");
         
         if (autoActivate) {
             if (DEBUG_CONSTRUCTION) UnityEngine.Debug.Log($"{definition.name}:  Can this building be auto-activated? {CanBeActivated()}");
             if (CanBeActivated()) {
                 if (definition.IsTask()) {
                     
                     FastTryPerform(WorkAction.Task);
                     
                 } else { // AUTO ASSIGNMENTS 
                     AutoAssignResources();
                     if (DEBUG_CONSTRUCTION) UnityEngine.Debug.Log($"{definition.name}: Auto-assigned resources!");
                     AutoAssignWorkers();
                     
                 }
             }
             else {
                 // Activation did not happen even though we wanted it, so the assignment is
                 // removed.
                 AutoRemoveAssignment(true);
             }
         } else {
             // A building that is not auto-activated loses all its workers at this point.
             RemoveAllWorkers();
         }

         
         // Autonomous WIP buildings get their build action whether or not they were reactivated.
         if (IsWip && definition.BuildsAutonomously) {
             ActionChoice.AssignAction(definition.BuildAction, 0);
         }

         // In any case, we need to update the feedback and the reported production
         feedback.UpdateActivationFeedback(); // this also refreshes the work animation bit somehow still.
         // If the building is inactive we want to refresh, e.g. at the start: because it will ping in the first turn otherwise.
         // or with message culture extremely high! P.e. bakery produced elder trait and going inactive
         UpdateOutputResources();
    }

    bool LockRepeatProduction() {
        return !saveData.nolockWorker;
    }

    #pragma warning disable
    bool LockRepeatReplant() {
        if (!definition.IsPlanted) return false;
        return !saveData.nolockWorker;
    }

    private void StartNewDay() {
        _wePreferredItActivatedThisTurn = false;
        _weAutoRemovedWorker = false;
        infoUI.StartNewDayTriggerPendingNotifications();
    }

    public virtual IEnumerator StartPhaseMorning() {
        Print("StartPhaseMorning");
        _notifyJustBuilt = false;
        yield return TryAdvanceActions(false);
    }
    
    /// <summary>
    /// This is 1 with no workers. Otherwise each Pipo adds its skill level for this building and
    /// any other worker adds 1. For example, Pipos with skill 2 and 1 plus one other worker give 4
    /// steps.
    /// </summary>
    public int NActionSteps {
        get {
            if (!HasWorkers()) return 1;
            int workSpeed = 0;
            for (int i = 0; i < workerPips.Count; i++) {
                Worker w = workerPips[i];
                if (w is Pipo) {
                    workSpeed += (w as Pipo).SkillLevel(this);
                }
                else {
                    workSpeed++;
                }
            }

            return workSpeed;
        }
    }

    /// <summary>
    /// Target building stage is always at least Stage+1, if WIP. This converts from int to bool.
    /// </summary>
    public IEnumerator TryAdvanceActions(bool bonusAction) {
        // The step count is taken before any state change and is used for production at the end.
        // The WIP advance below reads NActionSteps again.
        int nSteps = NActionSteps;

        prevExchangeId = -1;
        
        // States transition
        if ((IsState(BuildingState.Planned) && HasWorkers())  ||
            (IsState(BuildingState.Ruins) && ActionUtils.IsBuildAction(saveData.actionChoice.action))) { // Bugfix: This wonderful idea in fact failed for "Dismantle" wip state on ruined buildings
            SetState(BuildingState.WIP);
            yield return feedback.EnterWipCO(definition);
        }

        if (VERBOSE_ANIM) {
            if (this != null) Debug.Log("Pre-action " + name);
            else Debug.LogError("Pre-action on NULL building");
        }
        switch (ActionChoice.action) {
            case WorkAction.Repair:
                // A bonus action waits for the repair animation to finish. A normal turn runs it
                // in the background and marks the WIP as advancing.
                if (bonusAction) {
                    yield return AnimateWipAdvancingCO(WipStagePeriod, true);
                } else {
                    isWipAdvancing = true;
                    StartCoroutine(AnimateWipAdvancingCO(WipStagePeriod, true));
                }
                break;
            case WorkAction.ClearRuins:
                AnimateFullClearingStage(false);
                break;
            case WorkAction.Dismantle:
                AnimateFullClearingStage(true);
                break;
        }
        
        if (IsState(BuildingState.WIP)) {
            if (definition.BuildsAutonomously || HasWorkers()) {
                bool allSystemGo = true;
                if (ActionChoice.HasSpecialAction() && !ActionUtils.IsBuildAction(ActionChoice.action)) {
                    Debug.LogError($"No WIP for {name} as it is performing special action {ActionChoice.action}");
                    allSystemGo = false;
                }

                if (allSystemGo) {
                    // Building stages advance after production
                    AdvanceTargetBuildingStage(NActionSteps); // if this is done before, we cannot access prev stage in animation
                    
                    isWipAdvancing = true;
                    StartCoroutine(AnimateWipAdvancingCO(WipStagePeriod, false));
                }
            }
        }

        // note: must be performed in passTurnController.AnimationBarrageCORoutine too
        if (!bonusAction) {
            feedback.StartPhaseDayTime(); // resets notification anim
            _wasActivatedLastTurn = Activated;
        }
        if (VERBOSE_ANIM) Debug.Log($"TryToAdvanceProductionCO");
        yield return TryToAdvanceProductionCO(nSteps);
        AdvancingActionsAtMorning = false;
    }

    public IEnumerator TryBonusAction()
    {
        Debug.LogError($"Trying bonus for {ActionChoice}");
        yield return TryAdvanceActionCompletion(1);
        yield return TryAdvanceActions(true);
    }
    
    /// <summary>
    /// Here we know EXACTLY where each worker should be at the end of the turn.
    /// </summary>
    private void AutoAssignWorkers() {
        // Cannot auto-assign If there is no worker or if the production does not require workers
        if (!NeedsWorkers() || !(IsWip || IsBuilt)) {
            RemoveAllWorkers();
            return;
        }

        // A WIP building uses its build action, a built one uses Use.
        WorkAction assignedAction = (IsWip ? definition.BuildAction : WorkAction.Use); // note that plant and task each should specify in start phase
        
        if (HasWorkers()) {
            for (var i = 0; i < workerPips.Count; i++) {
                Worker w = workerPips[i];
                // Workers already present are re-added under the newly chosen action.
                DirectAddWorker(new ActionAssignment(assignedAction), w, false);
            }
        }
        else {
            if (CanAddWorkerForProduction(false)) {
                DirectAddWorkers(
                    new ActionAssignment(assignedAction),
                    assignedAction==WorkAction.Use ? definition.neededWorkersMin : 1);
                return;
            }

            // Should reach here only if we cannot produce AND there were no workers requiring an exit event.
            feedback.Feedback_RemoveOneWorker();
        }
    }

    /// <summary>
    /// This function only is called when the building happens to remain active between two days.
    /// When it is for sure active, we proceed to buy and sell resources automatically, unless those ones are locked.
    /// </summary>
    private void AutoAssignResources() {
        if (saveData.actionChoice.action == WorkAction.Task) {
            CheckTaskCompletion(true, actionBuildingDef);
        }
        if (IsBuilt && Activated) { //  ... if it is autoAssigned, only if it's active
            SpendAllInputsAndCheckReservingProduction(); 
        }
    }

    public void SpendAllInputsAndCheckReservingProduction()
    {
        // Reservations from the previous turn are cleared before the inputs are spent and new
        // reservations are checked.
        Game.I.buildingsHandler.CleanReservedFood(); // Remove reservations from previous passTurn
        RetrieveWorkTerrain();
        SpendInputResources();
        CheckReservingProduction(); // early return if we don't produce anything here anyway. this is for food
    }

    #endregion

    #region Workers availability

    public bool CanAddWorkers(WorkAction workAction, bool pop=false) {
        if (allPipsBlocked) return false;
        // The popup is requested only here, so at most one no-worker popup is shown.
        if (CheckWorkersAreAvailable(workAction) == false) {
            if (pop) EH.I.Pop_NoWorker(workAction, this, 1);
            return false;
        }
        return true;
    }

    public bool CheckWorkersAreAvailable(WorkAction action, int param = 0, bool pop=false) {
        if (!MonoSingleton<PipsHandler>.I.HasWorkableFreeFor(this, action, param, out _, out _)) {
            if (pop) {
                EH.I.Pop_NoWorker(action, this, 1);
            }

            return false;
        }

        return true;
    }

    public bool HasProductionBlocked(bool pop) {
        for (int i = 0; i < SSComponent.SpecialStates.Count; i++) {
            BuildingSpecialStateLogic stateLogic = SSComponent.SpecialStates[i];
            // Only the first blocking special state is reported.
            if (stateLogic.bssDef.productionBlocked) {
                if (pop) {
                    EH.I.Pop("bss_blocking", new[] { 
                        $"{stateLogic.bssDef.GetPrettyName()}" });
                }
                
                return true;
            }
        }
        return false;
    }

    public bool CanAddWorkerForProduction(bool pop) {
        // A special-state block raises its own popup, so the no-worker popup is skipped in that
        // case.
        if (HasProductionBlocked(pop)) return false;
        if (blockedProduction || !CanAddWorkers(WorkAction.Use)) {
            if (pop) {
                EH.I.Pop_NoWorker(WorkAction.Use, this, definition.neededWorkersMin);
            }
            return false;
        }
        return true;
    }

    #endregion

    #region Auto-trigger actions

    /// <summary>
    /// Every path returns true. The only difference between paths is the CanBeActivated call for a
    /// built building that has no workers, which can raise its popup.
    /// </summary>
    public virtual bool CouldWeAutomaticallyActivate() {
        if (IsWip) { // allow wip autonomous buildings to trigger construction automatically.
            return true;
        }
        
        if (definition.NeedsWorkers()) { // auto-reactivate only if we don't need workers or we already have them
            if (HasWorkers()) {
                return true;
            }

            if (IsBuilt) {
                
                CanBeActivated(); // calls a pop anyway...

                return true;
            }
        } 

        return true;
    }

    #endregion

    #region Multi-stage

    /// <summary>
    /// Dwellings produce every turn they can advance; other buildings produce only on the turn they
    /// reach the last stage.
    /// </summary>
    public bool WillProduceNextTurn() =>
        CanAdvanceProduction() && (WillReachMaxProductionStageNextTurn() || this is BuildingDwelling);

    IEnumerator TryToAdvanceProductionCO(int nSteps) {
        if (!IsBuilt) {
            yield break;
        }

        // Stages advance one at a time and stop at the maximum. With max 3, stage 1 and 4 steps,
        // the stage ends at 3.
        if (CanAdvanceProduction()) {
            for (int i = 0; i < nSteps; i++) {
                AdvanceCurrentProductionStage();
            }

            if (VERBOSE_ANIM)
                Debug.Log($"WaitForActionReadyAndCommit");
            yield return WaitForActionReadyAndCommit(true);
            if (VERBOSE_ANIM)
                Debug.Log($"AnimateProductionStage");
            feedback.AnimateProductionStage();
            
            
            if (VERBOSE_ANIM)
                Debug.Log($"productionStageAnimationPeriod");
            if (!TConfig.I.FastPassTurn_PassTurnSpeed) {
                yield return new WaitForSeconds(FlowConfig.I.productionStageAnimationPeriod);
            }

            CommitResLists_SendPopups();

            // Single-production types start over from stage 0 after completing. Dwellings are
            // excluded from completion handling.
            if (HasReachedMaxProductionStage() && !definition.IsDwelling()) {
                StopWorkAnimation();
                if (IsProductionSingle()) {
                    CurrentProductionStage = 0;
                }
                
                // Here we need to spawn the processed creature and set it as building's content
                if (IsOfProductionType(ProductionType.Machines)) {
                    Creature machine = Game.I.creaturesHandler.SpawnCreature(definition.producedMachineDef);
                    AddMachine(machine);
                }

                if (IsOfProductionType(ProductionType.ElderTraits)) {
                    // An elder trait goes only to the first assigned worker. Its duration is the
                    // maximum of the first output resource.
                    workerPips[0].AddDynamicTrait(new ParameterizedTrait(ProducedTraitDef()), ProducedTraitDuration());
                }
            }
            else {
                StopWorkAnimation();
            }
            
        } else {
            // A dynamic scales building that cannot advance loses one stage instead, never going
            // below 0.
            if (!IsProductionSingle() && IsProductionDynamic()) {
                DecreaseCurrentProductionStage();
                feedback.AnimateProductionStage();
            }
        }


        if (VERBOSE_ANIM)
            Debug.Log($"PostWorkHideProductionDelay");
        if (!TConfig.I.SuperFastPassTurn_RemoveWaits) {
            yield return new WaitForSeconds(Game.I.passTurnController.PostWorkHideProductionDelay);
        }
        feedback.ShowProduction(false, true);
    }

    private TraitDefinition ProducedTraitDef() => CurrentExchange.outputResources[0].type.TraitDef;

    private int ProducedTraitDuration() {
        Resource outResource = CurrentExchange.outputResources[0];
        // This sets the exchange's own output resource to maximum before reading it.
        outResource.SetToMaximum();
        return outResource.current;
    }

    public bool IsOfProductionType(ProductionType type) {
        return definition.productionType == type;
    }

    public bool IsProductionSingle()
        => IsOfProductionType(ProductionType.Products)      || IsOfProductionType(ProductionType.ElderTraits) ||
           IsOfProductionType(ProductionType.Machines)      || IsOfProductionType(ProductionType.Task) ||
           (IsOfProductionType(ProductionType.Scales) && GConfig.I.scalesLikeProducts);

    public bool IsProductionDynamic()
        => !GConfig.I.scalesLikeProducts && IsOfProductionType(ProductionType.Scales) &&
           !GConfig.I.easierScalesMechanics;

    public bool HasReachedMaxProductionStage() => CurrentProductionStage == MaxProdStage();
    public bool HasReachedFirstProductionStage() => CurrentProductionStage == 1;

    public bool WillReachMaxProductionStageNextTurn() => FutureProductionStage == MaxProdStage();

    /// <summary>
    /// Capped at the maximum stage. At stage 1 with 3 steps and max 3 this gives 3. It stays at the
    /// current stage when production cannot advance.
    /// </summary>
    public int FutureProductionStage => CanAdvanceProduction() ? Mathf.Min(CurrentProductionStage + NActionSteps, MaxProdStage()) : CurrentProductionStage;

    public int MaxProdStage() => definition.MaxProductionStages(currentExchangeId);

    public bool IsMultiStageProduction => MaxProdStage() > 1;
    /// <summary>
    /// Stage 0 means no production is under way.
    /// </summary>
    public bool IsInMiddleOfMultiStageProduction => CurrentProductionStage > 0; // 0 means no production yet.

    #endregion

    #region Production (stages)

    public int ProductionStagesLeft => MaxProdStage() - CurrentProductionStage;

    private void ResetCurrentProductionStage()
    {
        CurrentProductionStage = 0; 
        feedback.RefreshProduction();
    }

    private void AdvanceCurrentProductionStage() {
        if (HasReachedMaxProductionStage()) return;
        CurrentProductionStage++;
    }

    private void DecreaseCurrentProductionStage() {
        if (CurrentProductionStage == 0) return;
        CurrentProductionStage--;
    }

    #endregion

    #region Construction

    /// <summary>
    /// Terrain just built.
    /// </summary>
    public void StartConstructionOn(MapTerrain _terrain) {
        SetTerrain(_terrain);

        // State after being built (not instant)
        SetState(BuildingState.Planning);
    }

    /// <summary>
    /// The building walks through Planned, WIP and Built in order so that each transition's
    /// handling runs.
    /// </summary>
    public void InstantConstruction(bool loading = false) {
        definition.SetEncountered();
        CurrentHitpoints = MaxHitpoints;
        // Inverse order
        SetState(BuildingState.Planned); // wait for notif etc
        // Cleared between Planned and WIP so the WIP transition does not see an earlier wish to be
        // active.
        _weWantThisActivated = false; // This won't prevent the building to start loaded
        SetState(BuildingState.WIP); // confirm notif etc
        ForceBuildingStage(MaxBuildingStage); // without paying, awards XP
        SetState(BuildingState.Built);


        // This is initialised only during the action "OnActionEnd()" of building construction: we need to do this again here:
        if (!loading) {
            InitialiseCorrectProductionExchange();
        }
        
        // Loading must not count the building as newly built again.
        if (!loading) Game.I.statisticsHandler.Increment(StatisticType.N_BUILDINGS_BUILT);

        // Cannot do this on loading, because autoactivation has not been loaded yet!
        if(!loading)
            feedback.UpdateActivationFeedback();

        ClearAction(); // again here needed.
        
        
        if (!loading && TConfig.I.CheatBuildAnywhere) {
            AutoCreatePavement(definition, terrain);
        }

        if (!loading && ObjectUtils.NotNull(definition.autoChangeTerrain)) {
            terrain.SetTerrainDefinition(definition.autoChangeTerrain);
        }

        if (!loading) {
            Game.I.resourcesPoolGui.RefreshShownKnownPopUps();
        }
    }

    public static void AutoCreatePavement(BuildingDefinition definition, MapTerrain terrain) {
        if (Game.I.IsCurrentlyLoading) return;
        BuildableOnTerrain_BuildingTrait sTrait = definition.buildableTrait;
        // Tasks create pavement only when their effect is a terrain change.
        if (definition.IsTask() && definition.taskEffectType != TaskEffectType.ChangeTerrain) return;
        // The pavement task is applied only when the building could not stand on this terrain
        // without pavement.
        if (!sTrait.CanBuildOn_IgnorePavements(terrain) && sTrait.Task != null) {
            BuildingTask.ApplyTaskEffect(sTrait.Task, terrain.Building, terrain);
        }
    }
    
    /// <summary>
    /// Post-load reset.
    /// </summary>
    public void RefreshPostLoad() {
        _notifyJustBuilt = false;

        SetPresenceState(IsBuilt);

        feedback.RefreshPostLoad();

        RefreshFeedback(); // restore countdown for plantables
    }
    
    public void ConfirmPlanned() {
        // An instant bonus or the instant-construction cheat finishes the building within this
        // call.
        SetState(BuildingState.Planned, false);
        ConfirmBuildingPresence();
        if (isInstantBonus || TConfig.I.CheatInstantConstruction) {
            InstantConstruction();
        }
        
        if (ObjectUtils.NotNull(definition.autoChangeTerrain)) {
            terrain.SetTerrainDefinition(definition.autoChangeTerrain);
        }
    }
    #endregion
    #region Action
    
    /// <summary>
    /// On load, after all reasoning is complete, it will mark the building as occupied (1 worker at least).
    /// </summary>
    public void ReassignCurrentAction() {
        // Workers are booked before the building is set and the booked workers are added. The
        // special action is assigned last.
        ActionLogic logic = CurrentActionLogic;
        BookWorkers(logic.ActionAssignment, logic.Definition.NeededWorkers, false);
        logic.building = this;
        AddBookedWorkers();
        FeedbackGetWorkers(logic.Action, logic.Param, true);
        UpdateActivationFeedback();
        feedback.UnsetForcedData();
        ActionChoice.ResumeAction();
        Game.I.specialCreatureActionLibrary.AssignToSpecialAction(this, 
            logic.Action, logic.WorkerAndTargetCreatures.ToArray(), null, logic.UseGenericActionKey);
    }

    public static bool PERFORM_ACTION_VERBOSE => VERBOSE_FORCE_REMOVAL;

    /// <summary>
    /// This does NOT apply the action, but rather executes a function depending on it.
    /// </summary>
    public void PerformAction(WorkAction action, int param, Action actionFunc, int nWorkers = 1) {
        ActionAssignment ac = new ActionAssignment(action, param);
        
        if (PERFORM_ACTION_VERBOSE || Action_CureCSS.VERBOSE) {
            Print($"[Action] PerformAction FOR SPECIAL ACTION {action} on {name}");
        }

        feedback.UnsetForcedData();

        // An active building that needs workers is deactivated before workers are booked for
        // another action.
        if (NeedsWorkers() && Activated) {
            ActOnWhileBuiltLogic_DeactivateLogic();
        }
        BookWorkers(ac, nWorkers);

        
        // Actions that need player input wait for that input before animating. Booked workers are
        // added only after the animation in both animated paths. Without an animation they are
        // added at once.
        if (ActionLogicFor(action, 0).RequiresPlayerInput) {
            isAnimatingAction = true;
            if (PERFORM_ACTION_VERBOSE) {
                Debug.LogError($"[Action] AnimateActionCO_WithActionLogic {action} {name}");
            }
            StartCoroutine(
                AnimateActionCO_WithActionLogic(action, () => PerformLogic(action, actionFunc),
                    () => AddBookedWorkersAndFeedback(action, param)));
        } else if (feedback.HasSpecialActionAnim(action)) {
            isAnimatingAction = true;
            if (PERFORM_ACTION_VERBOSE) {
                Debug.LogError($"[Action] AnimateActionCO {action} {name}");
            }
            StartCoroutine(AnimateActionCO(() => PerformAnimation(action), 
                () => AddBookedWorkersAndFeedback(action, param))); // Costs money before animation
        } else {
            AddBookedWorkersAndFeedback(action, param);
        }
    }

    protected bool PerformBasicAction(WorkAction action, int param, Action actionFunc, int nWorkers = 1) {
        int nTurns = 0;
        if (action == WorkAction.Plant) {
            // Only planting takes its turn count from the action cost.
            nTurns = ActionLogicFor(action, param).Cost(true).Turns;
        }
        ActionAssignment ac = new ActionAssignment(action, param);
        ActionChoice.AssignAction(action, param, nTurns:nTurns);
        bool couldBookWorkers = BookWorkers(ac, nWorkers);

        // If workers could not be booked, nothing is animated or run, but the action choice has
        // already been assigned.
        if (couldBookWorkers) {
            isAnimatingAction = true;
            StartCoroutine(AnimateActionCO(null, () => {
                AddBookedWorkers();
                actionFunc();
                FeedbackGetWorkers(action, param);
            }));
        }

        return couldBookWorkers;
    }

    public void ConfirmPlacementAction(bool instantMode, bool multiMode) {
        WorkAction action = definition.BuildAction;
        // The single & means HasWorkableFreeFor is evaluated even in multiMode, but multiMode
        // never books a worker.
        bool doBookWorker = !multiMode & Game.I.pipsHandler.HasWorkableFreeFor(this, action, 0, out _, out _);
        // When planning without resources is allowed, a non-instant plan the player cannot afford
        // keeps its plan but gets no worker.
        if (!instantMode && doBookWorker && GConfig.I.canPlanWithoutResources && !Game.I.resourcesHandler.CheckCanPayCost(BuildCost)) {
            doBookWorker = false;
        }

        // When planning is not separated from workers, a worker is always booked.
        if (!PLAN_SEPARATE_FROM_WORKER || doBookWorker) {
            BookWorkers(new ActionAssignment(action), 1, instantMode);
        }

        if (TConfig.I.CheatInstantConstruction) {
            _ConfirmPlacementAction(instantMode, doBookWorker, multiMode);
        }
        else {
            isAnimatingAction = true;
            
            if (PERFORM_ACTION_VERBOSE) {
                Debug.LogError($"[Action] AnimateAction EnterPlannedCO {action} {name}");
            }
            StartCoroutine(AnimateActionCO(
                                           () => feedback.EnterPlannedCO(multiMode, definition), 
                                           () => _ConfirmPlacementAction(instantMode, doBookWorker, multiMode)));
        }
    }

    private void _ConfirmPlacementAction(bool instantMode, bool doBookWorker, bool multiMode) {
        if (terrain.HasHiddenBuilding) {
            // Kick out anything previously planted
            terrain.HiddenBuilding.RemoveAllWorkers();
        }

        terrain.Building.isInstantBonus = instantMode;
        if (!PLAN_SEPARATE_FROM_WORKER || doBookWorker) {
            AddBookedWorkers(instantMode);
            terrain.Building.Activate();
        }

        WorkAction finalAction = definition.BuildAction;

        terrain.ActionConfirmHouse();

        if (!multiMode)
            Game.I.mapController.ClearSelections(); // also building feedback

        Game.I.elder.ConfirmBuildingPosition(transform.position);
        
        Game.I.audioController.Play("b_placement");
        
        // Action
        if (!instantMode && (!PLAN_SEPARATE_FROM_WORKER || doBookWorker)) {
            FeedbackGetWorkers(finalAction);
            // Planted buildings carry the build cost's turn count; others take no turns.
            int nTurns = definition.IsPlanted ? definition.BuildCost.Turns : 0;
            ActionChoice.AssignAction(finalAction, nTurns:nTurns);
            PayForPlanned(); // Once all conditions for building are met, this is when we spend for that. Even if it is instant.
        }
        
        if(!instantMode && definition.IsPlanted) Game.I.instructionsHandler.UnlockHint("Build_plants");

        // Distances and reachable borders change with every placement, so they are recomputed
        // here.
        Game.I.BuildingPlacementHandler.RecomputeDistances(false, false);
        Game.I.mapController.RefreshReachableBorders(false, false, true);
    }

    /// <summary>
    /// This wraps a custom coroutine, awaited before the creature picking and animation.
    /// </summary>
    public IEnumerator AnimateActionCO_WithActionLogic(WorkAction workAction, Func<IEnumerator> animCoroutine, Action action) {
        isAnimatingAction = true;
        // Player input for the action is awaited before the animation starts.
        yield return ActionLogicFor(workAction).PlayerInputCO();

        yield return AnimateActionCO(animCoroutine, action);
    }

    public void FinalActionPostAnimation(Action action) {
        // The action runs while isAnimatingAction is still true; the flag is cleared only
        // afterwards.
        action();
        isAnimatingAction = false;

        UpdateActivationFeedback();
        StaticInput.RefreshStoppingGridFocusFlag();
    }

    public IEnumerator AnimateActionCO(Func<IEnumerator> animCoroutine, Action action) {
        isAnimatingAction = true;
        UpdateActivationFeedback(); // harvest etc
        if (animCoroutine != null) yield return animCoroutine();
        else yield return null;
                    
        // Creature picking must finish before the final action runs.
        if (GConfig.I.enablePicking && MonoSingleton<CreaturePicker>.I.IsCreaturePicking) {
            yield return MonoSingleton<CreaturePicker>.I.WaitForCreaturePickingCO();
        }
            
        FinalActionPostAnimation(action);
    }

    /// <summary>
    /// This is used for when a building unplans etc and needs to go directly to previous state.
    /// It must be reset before state.
    /// </summary>
    public void SetStateToPreviousBuiltOrWIP() {
        // A building that is not present goes back to WIP with its target one stage ahead. A
        // damaged but not ruined building returns to Built.
        if (!isPresent) {
            SetState(BuildingState.WIP, true);
            TargetBuildingStage = CurrentBuildingStage + 1;
        }
        else if (IsUndamaged) SetState(BuildingState.Built);
        else if (IsRuined) SetState(BuildingState.Ruins);
        else SetState(BuildingState.Built);
    }
    #endregion
}
