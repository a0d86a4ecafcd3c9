/*
 * Manages a building's life around its workers: final teardown, taking damage and being cured,
 * taking and releasing worker creatures, advancing and committing construction stages, and
 * reserving, spending and restoring the resources tied to its actions. TakeWorker fills the shared
 * workerPips list, which DirectAddWorker, RemoveWorker, FreeLastPipFromWorking and the worker
 * feedback all read. LoadAssignedCreatures rebuilds that list and the related creature links from
 * save data. Construction moves in two steps: a target stage is set, then CommitBuildingStage
 * makes it current and, at the last stage, finishes the work. Resource reservations stay in
 * SpendingResLists and GainingResLists until a commit or an unreserve removes them, and a saved
 * depletion cap can ruin or clear the building when it reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;
using System.Linq;
using cakeslice;
using I2.Loc;
using TMPro;

using static TExtensions;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
    /// <summary>
    /// Tears the building down: it exits its current state, unregisters from the buildings handler
    /// and from game events, disables itself and clears effects, gems and delays. With forceClear,
    /// special states, presence, workers and placed-inside creatures are left as they are and no
    /// status refresh is requested. With wasHidden, the visual feedback is not removed.
    /// </summary>
    public virtual void FinalDestroy(bool forceClear = false, bool wasHidden = false, bool triggerRefresh = true)
    {
        Print($"[Clear Building] finally destroyed");

        // Runs the current state's exit logic before the workers and placed-inside creatures are
        // removed below.
        ExitState(state);
        if (!forceClear)
        {
            ClearSpecialStates();
            SetPresenceState(false);
            RemoveAllWorkers();
            RemoveAllPlacedInside();
        }
        Game.I.buildingsHandler.RemoveBuilding(this);
        this.SetActive(false);
        enabled = false;
        if (!wasHidden)
        {
            feedback.RemoveBuilding();
            feedback.DisablePresence();
            feedback.Hide();
        }

        if (!forceClear && triggerRefresh)
            Game.I.buildingsHandler.HandleBuildingStatusChange();

        // Unsubscribes the gathering and new-day handlers, so the disabled building gets no
        // further phase callbacks.
        Game.I.onStartPhaseGathering -= StartPhaseGathering;
        Game.I.onStartNewDay -= StartNewDay;

        ClearFX();

        infoUI.ClearScaleGems();

        StopAllDelays();
    }

    /// <summary>
    /// Destroys the active effect object if there is one and nulls the field, so a second call does
    /// nothing.
    /// </summary>
    private void ClearFX()
    {
        if (activeFXGo != null)
        {
            SpecialFXHandler.CleanDestroyFX(activeFXGo);
            activeFXGo = null;
        }
    }

    #region DAMAGE
    /// <summary>
    /// Counts the ruin in statistics, forces construction back to stage 0 through a commit without
    /// animation, then switches to the Ruins state.
    /// </summary>
    public void Ruin()
    {
        Game.I.statisticsHandler.Increment(StatisticType.N_BUILDINGS_RUINED, 1);

        ForceBuildingStage(0);
        SetState(BuildingState.Ruins, true);
    }

    /// <summary>
    /// Deals damage equal to the remaining hitpoints. With no resistance this takes the building to
    /// 0, so it is ruined or cleared. For Attack damage, Damage still subtracts resistance, so a
    /// building with resistance above 0 survives.
    /// </summary>
    public void DamageDestroy(DamageType type)
    {
        Damage(CurrentHitpoints, type);
    }

    /// <summary>
    /// Applies one hit. Ruins and planned buildings ignore it. Attacks are reduced by the
    /// Damage_Resistance modifier, and a result of 0 or less returns early. Example: an attack of 5
    /// against resistance 2 on a building at 10 hitpoints leaves 7; an attack of 2 against
    /// resistance 3 is clamped to 0 and nothing happens.
    /// </summary>
    public void Damage(int damagePerTurn, DamageType damageType)
    {
        if (IsState(BuildingState.Ruins))
        {
            // Damage to ruins doesn't matter right now
            return;
        }

        if (IsState(BuildingState.Planned))
        {
            // Can't damage what isn't built
            return;
        }

        if (damageType == DamageType.Attack)
        {
            int resistance = modifiersDict[ModifierType.Damage_Resistance];
            damagePerTurn = damagePerTurn - resistance;
            damagePerTurn = Mathf.Max(0, damagePerTurn);
        }

        if (damagePerTurn <= 0)
        {
            return;
        }

        // Any positive damage to work in progress is raised to the full current hitpoints, so a
        // building under construction always drops to 0.
        if (IsWip)
        {
            damagePerTurn = CurrentHitpoints;
        }

        // The impact sound and hit feedback play only for definitions that are not tasks; the
        // hitpoints change either way.
        if (!definition.IsTask())
        {
            Game.I.audioController.Play("ev_impact", 0f, 0.1f);

            feedback.DamageHit();
        }


        // Clamped to the range 0 to MaxHitpoints, so damage larger than the remaining hitpoints
        // leaves exactly 0.
        int newHitpoints = Mathf.Clamp(CurrentHitpoints - damagePerTurn, 0, MaxHitpoints);
        CurrentHitpoints = newHitpoints;

        Game.I.instructionsHandler.UnlockHint("Build_repair");

        UpdateActivationFeedback();

        // At 0 hitpoints a planted definition is cleared from its terrain outright, while anything
        // else becomes Ruins.
        if (CurrentHitpoints == 0)
        {
            if (definition.IsPlanted)
            {
                terrain.ClearBuilding(false);
            }
            else
            {
                SetState(BuildingState.Ruins, true);
            }
        }
    }
    #endregion

    public Transform Transform => tr;
    #region GameElementInfoUI
    public GameElementInfoUI InfoUI => infoUI;
    #endregion

    #region BUILDING CARRIER
    /// <summary>
    /// Adds hitpoints, clamped to MaxHitpoints, and sets the state back to Built once IsUndamaged
    /// holds. Example: curing 5 on a building at 8 of 10 gives 10.
    /// </summary>
    public void CureDamage(int curedDamage)
    {
        int newHitpoints = Mathf.Clamp(CurrentHitpoints + curedDamage, 0, MaxHitpoints);
        CurrentHitpoints = newHitpoints;
        UpdateActivationFeedback();
        if (IsUndamaged)
        {
            SetState(BuildingState.Built, true);
        }
    }

    /// <summary>
    /// Inverts the saved nolockWorker flag on each call.
    /// </summary>
    public void ToggleLocking() => saveData.nolockWorker = !saveData.nolockWorker;
    #endregion

    #region WORKER MANAGEMENT

    /// <summary>
    /// Adds workers one by one and stops at the first failure, returning false. Workers added by
    /// earlier iterations stay added.
    /// </summary>
    private bool DirectAddWorkers(ActionAssignment workAction, int nWorkers)
    {
        for (int i = 0; i < nWorkers; i++)
            if (!DirectAddWorker(workAction))
                return false;
        return true;
    }

    /// <summary>
    /// Reserves nWorkers for an assignment. When picking is enabled, the pick button is held and
    /// autoPick is false, it collects the workable pips and starts a picking phase; no worker is
    /// taken yet and it returns true. Busy pips are included only if PICK_ALSO_BUSY is set.
    /// Otherwise it calls TakeWorker for each worker without moving them. Any failure returns false
    /// and leaves hasBookedWorkers unset, but the workers already taken stay in workerPips.
    /// </summary>
    private bool BookWorkers(ActionAssignment assignment, int nWorkers, bool autoPick = false)
    {
        if (DEBUG_CONSTRUCTION || DEBUG_PIPO_ASSIGNMENT) Print("Booking worker");

        bool allWorkersTaken = true;

        if (!autoPick && CreaturePicker.PICK_FIRST_SELECT_ACTION && CreaturePicker.PICK_BUTTON_HELD && GConfig.I.enablePicking)
        {
            if (nWorkers > 0)
            {
                // pickablePips is a reused list, so it is cleared here to keep pips from an
                // earlier picking phase from being offered again.
                pickablePips.Clear();
                foreach (var pip in MonoSingleton<PipsHandler>.I.GetAllAlivePips_NoAlloc())
                {
                    if (Game.I.pipsHandler.IsWorkablePip(pip, this, assignment.Action, assignment.Param))
                    {
                        if (CreaturePicker.PICK_ALSO_BUSY || !pip.Busy)
                        {
                            pickablePips.Add(pip);
                        }
                    }
                }

                MonoSingleton<CreaturePicker>.I.StartPickingPhase(assignment.Action, assignment.Param, nWorkers, pickablePips, this);
            }
        }
        else
        {
            // Booked workers are taken without walking; AddBookedWorkers sends them here later.
            for (int i = 0; i < nWorkers; i++)
            {
                if (!TakeWorker(assignment, null, false))
                {
                    allWorkersTaken = false;
                }
            }
        }


        if (!allWorkersTaken)
        {
            return false;
        }

        // While this flag is set, RemoveWorker refuses to remove anyone; AddBookedWorkers clears
        // it.
        hasBookedWorkers = true;

        return true;
    }

    /// <summary>
    /// Completes a booking. Outside instant mode the booked workers walk to their wait positions;
    /// in both modes the booked flag is cleared.
    /// </summary>
    private void AddBookedWorkers(bool instantMode = false)
    {
        if (!instantMode)
        {
            MoveBookedWorkersHere();
        }
        hasBookedWorkers = false;
    }

    /// <summary>
    /// Shows each worker arriving and binds every worker in workerPips to this building with the
    /// action and its parameter. Outside save loading, if the first worker is not the elder and an
    /// elder exists, the elder is told to follow to this building.
    /// </summary>
    private void FeedbackGetWorkers(WorkAction action, int param = 0, bool getElder = true)
    {
        if (!Game.I.SaveGameData.CurrentlyLoading)
        {
            if (getElder)
            {
                if (workerPips.HasElements() && !workerPips[0].IsElder && Game.I.elder.NotNull())
                {
                    Game.I.elder.FollowWorkerTo(this);
                }
            }
        }

        for (int i = 0; i < workerPips.Count; i++)
        {
            var pip = workerPips[i];
            feedback.AddOneWorker_SendFloat();
            pip.SetWorkingBuilding(this, action, param);
        }
    }

    /// <summary>
    /// Adds one worker without the elder follow-up, then applies activation.
    /// </summary>
    public void DirectAddWorkerAndActivate(ActionAssignment action, Worker prechosenWorker = null, bool fromPicking = false)
    {
        DirectAddWorker(action, prechosenWorker, true, false, fromPicking);
        ApplyActivation();
    }

    /// <summary>
    /// Takes one worker for the assignment, records the action in ActionChoice and updates the
    /// resource modifications and worker feedback. The needed worker count comes from the action
    /// logic, or from definition.neededWorkersMin when there is none. At load, a building already
    /// at that count rejects the worker and returns false. Outside load, the worker is sent walking
    /// here.
    /// </summary>
    public bool DirectAddWorker(ActionAssignment action, Worker prechosenWorker = null, bool getElder = true, bool atLoad = false, bool fromPicking = false)
    {
        ActionLogic actLogic = ActionLogicFor(action.Action, action.Param);
        // Use and CheckGinormousStatus pass no element definition to ActionChoice; every other
        // action takes it from the action logic.
        GameElementDefinition ged = (action.Action == WorkAction.Use || action.Action == WorkAction.CheckGinormousStatus) ? null : actLogic.GED;
        int nWorkers = actLogic != null ? actLogic.Definition.NeededWorkers : definition.neededWorkersMin;

        if (atLoad && workerPips.Count >= nWorkers)
        {
            Debug.LogError($"Trying to add a worker at {name} for action {action} but it already has {workerPips.Count}");
            return false;
        }

        if (DEBUG_CONSTRUCTION || DEBUG_PIPO_ASSIGNMENT) Print($"Adding worker");

        bool success = TakeWorker(action, prechosenWorker, !atLoad);

        if (success)
        {
            // Turns are counted only when the worker came from picking and the action is not Use.
            // Example: a pick for an action costing 3 turns records 3; anything else records 0.
            int nTurns = fromPicking && action.Action != WorkAction.Use ? actLogic.Cost(true).Turns : 0;
            ActionChoice.AssignAction(action.Action, action.Param, ged, nTurns);

            Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this);

            FeedbackGetWorkers(action.Action, action.Param, getElder);

            // An insane worker gets one unit of a random current resource type as input, replacing
            // any earlier insane input.
            if (HasInsaneWorker)
            {
                ResourceType randomResType = Game.I.resourcesHandler.GetRandomResourceTypeFromCurrent(false);
                insaneInputResources = new List<Resource>() { new Resource(randomResType, 1) };
                return success;
            }

        }
        else
        {
            Debug.LogWarning("Cannot get a free worker!");
        }
        return success;
    }

    /// <summary>
    /// Frees the given worker, or else the last one, and returns whether any worker was present.
    /// While workers are booked it returns false and removes no one. Buildings that are not
    /// dwellings also drop the wish to be activated after a removal.
    /// </summary>
    public bool RemoveWorker(bool keepTools = false, Worker alreadyChosenPip = null)
    {
        if (hasBookedWorkers)
        {
            return false;
        }
        if (DEBUG_CONSTRUCTION | DEBUG_PIPO_ASSIGNMENT) Print("Removing worker");

        bool success = workerPips.Count > 0;
        if (success)
        {
            FreeLastPipFromWorking(keepTools, alreadyChosenPip);
            feedback.RemoveOneWorker_SendFloat();
            if (!definition.IsDwelling())
            {
                _weWantThisActivated = false;
                return success;
            }
        }
        else
        {
            Debug.LogWarning("We already freed all of our Pips!");
        }
        return success;
    }

    /// <summary>
    /// Releases every worker with checkAutoActions set, so each one remembers this definition as
    /// its last job. An activated building is first deactivated with its input resources restored.
    /// force marks that activation was preferred this turn, even when the building was not
    /// activated.
    /// </summary>
    public void AutoRemoveAssignment(bool force = false)
    {
        if (activated | force)
        {
            if (activated)
            {
                DeactivateAndRestoreInputResources();
            }

            if (force)
            {
                _wePreferredItActivatedThisTurn = true;
            }
        }

        RemoveAllWorkers(false, true);
    }

    /// <summary>
    /// Calls RemoveWorker once per current worker, counting down because each call shrinks
    /// workerPips. While workers are booked, the loop still runs but removes no one. prevWorkers
    /// keeps a copy of the list so LastJob can be set after the workers have left it.
    /// </summary>
    public void RemoveAllWorkers(bool keepTools = false, bool checkAutoActions = false)
    {
        if (checkAutoActions)
        {
            prevWorkers.Clear();
            prevWorkers.AddRange(workerPips);
        }
        for (int i = workerPips.Count - 1; i >= 0; i--)
        {
            RemoveWorker(keepTools);
        }

        if (checkAutoActions)
        {
            foreach (var worker in prevWorkers)
            {
                worker.LastJob = definition;
            }
        }
    }

    /// <summary>
    /// Rebuilds the worker, placed-inside, target and input creature links from the saved UIDs
    /// after a load. Saved workers are teleported to the first wait position, added without
    /// walking, then moved to their own positions together. A special action with too few loaded
    /// workers is reset, unless it is planting on a building under construction. Other mismatches
    /// flag the loaded action for clearing, which frees the related creatures instead of occupying
    /// them.
    /// </summary>
    public void LoadAssignedCreatures()
    {
        // Take a backup to preserve the remainingTurns of any planned actions which are about to get cleared / overwritten.
        // Without this, eg. placed planned scatters always get the remainingTurns from the save data generated when the game was created.
        var backup = new ActionChoice();
        backup.remainingTurns = saveData.actionChoice.remainingTurns;

        bool hasToClearLoadedAction = false;


        // Pips that cannot be found are logged and skipped, so fewer workers than were saved may
        // be restored.
        if (loadedWorkerSequentialIDs.HasElements())
        {
            for (int i = 0; i < loadedWorkerSequentialIDs.Length; i++)
            {
                int loadedCreatureId = loadedWorkerSequentialIDs[i];
                Pipo loadedPip = Game.I.pipsHandler.GetPipByUID(loadedCreatureId);
                if (loadedPip == null)
                {
                    Cat.Debug.LogError("Trying to load workerid " + loadedCreatureId + " but it was not found. Skipping it");
                    continue;
                }
                loadedPip.TeleportPos(GetWaitFrontPosition(0));
                // atLoad is true, so TakeWorker does not send the worker walking;
                // MoveBookedWorkersHere below moves them all at once.
                DirectAddWorker(saveData.actionChoice.ActionAssignment, loadedPip, true, true);
            }
            MoveBookedWorkersHere();
        }

        saveData.actionChoice.remainingTurns = backup.remainingTurns;

        // Paused special actions are not reassigned.
        if (saveData.actionChoice.HasSpecialAction() && !saveData.actionChoice.paused)
        {
            ActionLogic action = ActionLogicFor(saveData.actionChoice.action, saveData.actionChoice.param);
            // Example: an action that needs 2 workers with only 1 pip found resets actionChoice to
            // an empty choice, unless it is planting on a building under construction.
            if (workerPips.Count < action.Definition.NeededWorkers)
            {
                if (!(saveData.actionChoice.action == WorkAction.Plant && IsWip))
                {
                    Debug.LogError("Number of loaded pips is lower than the number needed by action " + action.Definition.name + " at building " + name + "! Skip assigning Pips to it!", gameObject);
                    saveData.actionChoice = new ActionChoice();
                    hasToClearLoadedAction = true;
                }
            }

            if (!hasToClearLoadedAction)
                Game.I.specialCreatureActionLibrary.AssignToSpecialAction(this, saveData.actionChoice.action, action.WorkerAndTargetCreatures.ToArray(), null, action.UseGenericActionKey);
        }

        // Placed-inside creatures that cannot be found are logged and skipped.
        if (saveData.PlacedInsideUIDs.HasElements())
        {
            for (int i = 0; i < saveData.PlacedInsideUIDs.Length; i++)
            {
                int uid = saveData.PlacedInsideUIDs[i];
                Creature placedInsideCre = Game.I.creaturesHandler.GetCreatureByUID(uid);
                if (placedInsideCre == null)
                {
                    Debug.LogError($"Could not load any creature with UID {uid}. Skipping it.");
                    continue;
                }
                AddPlacedInside(placedInsideCre);
            }
        }

        // A dwelling cannot hold a Use action. The action is set to NONE and the loaded action is
        // flagged for clearing, which frees the targets and the input creature below.
        if (saveData.actionChoice.action == WorkAction.Use && definition.IsDwelling())
        {
            Debug.LogError($"Dwelling {name} having {saveData.actionChoice.action} action!!");
            hasToClearLoadedAction = true;
            saveData.actionChoice.action = WorkAction.NONE;
        }

        if (saveData.TargetCreatureUIDs.HasElements())
        {
            targetCreatures.Clear();

            // Only these actions keep their target creatures; any other action flags the loaded
            // action for clearing, so the targets are freed.
            if (!(saveData.actionChoice.action == WorkAction.CureCSS
                 || saveData.actionChoice.action == WorkAction.CorpseBury
                 || saveData.actionChoice.action == WorkAction.Execution
                 || saveData.actionChoice.action == WorkAction.Exile
                 || saveData.actionChoice.action == WorkAction.Pyre
                 || saveData.actionChoice.action == WorkAction.Imprison
                 ))
            {
                hasToClearLoadedAction = true;
            }

            for (int i = 0; i < saveData.TargetCreatureUIDs.Length; i++)
            {
                int uid = saveData.TargetCreatureUIDs[i];
                Pipo pip = Game.I.pipsHandler.GetPipByUID(uid);
                if (pip == null)
                {
                    Debug.LogError($"Could not load any creature with UID {uid}. Skipping it.");
                    continue;
                }
                Debug.LogError($"Loaded TargetCreatureUIDs {pip.name} into {name} {saveData.actionChoice.action}", gameObject);
                if (hasToClearLoadedAction)
                {
                    Debug.LogError($"SKIPPED ON LOAD!");
                    pip.SetFree();
                }
                else
                {
                    // Targets are occupied with the saved action unless it is NONE, and are kept
                    // in targetCreatures in either case.
                    if (saveData.actionChoice.action != WorkAction.NONE)
                        pip.SetOccupied(saveData.actionChoice.action);
                    targetCreatures.Add(pip);
                }
            }

            // Just to prevent odd errors
            saveData.TargetCreatureUIDs = new int[0];
        }

        // A UID of 0 means no input creature was saved. The field is reset to 0 afterwards, so the
        // link is applied only once.
        if (loadedInputCreatureUID != 0)
        {
            Creature inputCreature = Game.I.creaturesHandler.GetCreatureByUID(loadedInputCreatureUID);
            if (hasToClearLoadedAction)
            {
                inputCreature.SetFree();
            }
            else
            {
                inputCreature.SetOccupied(saveData.actionChoice.action);
                InputCreature = inputCreature;
            }
            
            loadedInputCreatureUID = 0;
        }
    }

    #endregion

    #region WORKER SENT TO BUILDING - Checks

    /// <summary>
    /// Returns the live list itself, so callers see later changes and can modify it.
    /// </summary>
    public List<Worker> GetWorkers()
    {
        return workerPips;
    }

    public int NWorkers => workerPips.Count;

    public bool HasWorkers()
    {
        return workerPips.Count > 0;
    }

    /// <summary>
    /// True if at least one current worker reports the given work action; false for an empty list.
    /// </summary>
    public bool HasAnyWorkerWithAction(WorkAction workAction)
    {
        for (int i = 0; i < workerPips.Count; i++)
        {
            if (workerPips[i].HasWorkAction(workAction))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region WORKER SENT TO BUILDING - Management
    // When booking the worker, we just check that we can get it
    // before immediately adding it
    // Now, BookWorker calls this
    public bool TakeWorker(ActionAssignment actionAssignment, Worker alreadyChosenPip = null, bool moveHimHere = true)
    {
        if (DEBUG_PIPO_ASSIGNMENT || Action_CureCSS.VERBOSE) Print($"{this} TAKING WORKER!");

        // The worker is chosen in this order: the given worker; the elder for build actions when
        // the current elder definition's name is Elder_Dad; the elder for definitions meant for
        // the elder; otherwise the workable free pip closest to the first wait position. With no
        // candidate it logs an error and returns false.
        int wPipId = 0;
        // Always uses wait slot 0; MoveBookedWorkersHere later gives each worker its own slot by
        // index.
        Vector3 nextPipoPosition = GetWorkWaitPosition(wPipId);
        Worker wPip = null;

        if (alreadyChosenPip.NotNull())
        {
            wPip = alreadyChosenPip;
        }
        else if(ActionUtils.IsBuildAction(actionAssignment.Action) && Game.I.elderDefinitionHandler.GetCurrentElderDefinition().Name == "Elder_Dad")
        {
            wPip = Game.I.elder;
        }
        else if (definition.IsForElder())
        {
            wPip = Game.I.elder;
        }
        else
        {
            wPip = Game.I.pipsHandler.FindWorkableFreePipCloseTo(nextPipoPosition, this, actionAssignment);
        }

        if (wPip != null)
        {

            if (DEBUG_PIPO_ASSIGNMENT || Action_CureCSS.VERBOSE) Print($"{name} Taken Worker {wPip.name} for {actionAssignment}");


            // Keeps a worker already on this building from being added twice; it is still occupied
            // again and may be sent again.
            if (!workerPips.Contains(wPip)) // Just in case
            {
                workerPips.Add(wPip);
            }
            wPip.SetOccupied(actionAssignment.Action);
            if(moveHimHere) wPip.Do_TravelToPoint_ForWork(nextPipoPosition, this);
            return true;
        }
        else
        {
            Debug.LogError("Could not choose worker in " + name, gameObject);
            return false;
        }
    }


    #region BOOKING WORKERS
    // If we are not instant, we will send booked workers to their places 
    private void MoveBookedWorkersHere()
    {
        // Tell booked workers to go into the building and stay there as "waiting"
        for (int i = 0; i < workerPips.Count; i++)
        {
            // Worker i goes to wait slot i, so each worker in the list gets a separate position.
            Vector3 nextPipoPosition = GetWorkWaitPosition(i);
            workerPips[i].Do_TravelToPoint_ForWork(nextPipoPosition, this);
        }

    }
    #endregion


    #region REMOVING WORKERS

    // We will simply get him to cancel the work
    // He can be sent to idle, or be assigned another action
    public void FreeLastPipFromWorking(bool keepTools = false, Worker alreadyChosenPip = null)
    {
        if (DEBUG_PIPO_ASSIGNMENT) Print($"{this} FREED PIPO!");

        // Without a given worker, the last entry of workerPips is freed, so the list must not be
        // empty; RemoveWorker checks this first. The worker is detached from the building, dropped
        // from the list, freed in the creatures handler and its work icon is hidden.
        Worker wPip = null;
        if (alreadyChosenPip != null)
        {
            wPip = alreadyChosenPip;
        }
        else
        {
            // Might be dangerous but...
            wPip = workerPips[workerPips.Count - 1];
        }
        wPip.InternalRemoveWorkingBuilding(keepTools);
        workerPips.Remove(wPip);
        Game.I.creaturesHandler.FreeCreature(wPip);
        wPip.HideIcon("work");
    }
    #endregion
    #endregion

    #region BUILDING PHASE

    // nSteps are just relative to the last commit
    // Example: two workers, one with decoration
    // use time = 3.
    // Each use will advance 3/2 of a stage
    // (by ints, will be 1 stage at a time at first)
    // FPart + Nworkers >= 1   --> +1
    // FPart -= 1
    // RTOTS --> full worker hitpoint invest
    public void AdvanceTargetBuildingStage(int nSteps)
    {
        // Only forwards to AdvanceTargetBuildingStageBy; nothing is committed or animated here.
        AdvanceTargetBuildingStageBy(nSteps);
    }

    // Also sets the new building stage correctly,
    // but it's in between a COMMIT and ANOTHER ADVANCE
    // TargetBuildingStage will replace CurrentBuildingStage onlywhen we commit
    // You should ALWAYS call Commit and then Anim
    public void AdvanceTargetBuildingStageBy(int nSteps)
    {
        // Moves only the target stage, clamped to the range 0 to MaxBuildingStage. Example: a
        // target of 3 plus 4 steps with a maximum of 5 gives 5, and negative steps stop at 0.
        SetTargetBuildingStage(Mathf.Clamp(TargetBuildingStage + nSteps, 0, MaxBuildingStage));
    }

    // Used when turns go back from the UI
    public void RetractToTargetBuildingStage(int toStage)
    {
        // Sets the target to an absolute stage, clamped to the same range.
        SetTargetBuildingStage(Mathf.Clamp(toStage, 0, MaxBuildingStage));
    }

    /// <summary>
    /// Makes the target stage current and shows it. When a building under construction reaches
    /// MaxBuildingStage, FinishedWipping runs with the current action before the sprite stage is
    /// set.
    /// </summary>
    public void CommitBuildingStage()
    {
        CurrentBuildingStage = TargetBuildingStage;

        if (IsWip && CurrentBuildingStage == MaxBuildingStage)
        {
            FinishedWipping(ActionChoice.action);
        }

        feedback.SetBuildingStage(CurrentBuildingStage);

        if (DEBUG_CONSTRUCTION) Print($"Commit! {state} {CurrentBuildingStage}");
    }

    public void UpdateBuildingStageSprite()
    {
    }

    // Called when CommitPhase
    // Advance will go to Activation
    public void FinishedWipping(WorkAction action)
    {
        // Shows a repaired message for Repair and a built message for any other action.
        string msgKey = "msg_building_built";
        if (action == WorkAction.Repair)
        {
            msgKey = "msg_building_repaired";
        }

        ShortMessageGUI.AddMessage(LocalizationEngine.GetText(msgKey, definition.GetPrettyName()), definition, this);

        // Statistics are not incremented while a save is loading, so reloading does not count the
        // building again.
        if (!Game.I.SaveGameData.CurrentlyLoading)
            Game.I.statisticsHandler.Increment(StatisticType.N_BUILDINGS_BUILT, definition.UNIQUE_ENTITY_ID, 1);

        // If someone was building/repairing, keep them working if we can
        Worker previousWorker = workerPips.FirstOrDefault();

        RemoveAllWorkers(); // Need to remove all before we call ExitState. We need to not be busy with no workaction!

        // The activation wish is cleared and the building deactivated before the switch to Built.
        _weWantThisActivated = false;
        Deactivate();

        SetState(BuildingState.Built, true);

        // The building is marked to be activated only if the first previous worker is a Pipo that
        // can Use it, keeping builders is enabled, the building is not an instant bonus and it
        // needs at most one worker. Even then, planted buildings stay unactivated.
        if (previousWorker is Pipo && CanWorkHere(previousWorker as Pipo, (WorkAction.Use)) && GConfig.I.keepBuildersOnTheJob && !isInstantBonus && definition.neededWorkersMin <= 1)
        {
            if (definition.IsPlanted)
            { // Planted buildings never get activated
                _weWantThisActivated = false;
            }
            else
            {
                _weWantThisActivated = true;
                
            }
        }

        // Outside game generation, a planted building with the BonusOnPlantGrowth elder trait
        // shows a popup and adds 4 of the good nature gem.
        if (definition.IsPlanted && !Game.I.IsGeneratingGame)
        {
            if (Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.BonusOnPlantGrowth))
            {
                Resource goodNatureRes = new Resource(GoodNatureGem, 4);
                infoUI.PopupTempPivot(new GameElementFeedback(GoodNatureGem.SpecificIcon, LocKey.RAW($"+{goodNatureRes.max}"), LocKey.EMPTY(), 0));
                Game.I.StartCoroutine(Game.I.resourcesHandler.DirectlyAddResource(goodNatureRes, transform)); // No need to check if it was added to UI, because it comes from production
            }
        }
    }

    /// <summary>
    /// Looked up by name once and cached in _GoodNatureGem for later calls.
    /// </summary>
    public static ResourceType GoodNatureGem => _GoodNatureGem ?? (_GoodNatureGem = Game.I.resourcesHandler.GetResourceTypeByName("Nature_Good_Gem"));


    /// <summary>
    /// Sets the target and commits at once, so the stage jumps without animation. A building under
    /// construction forced to the last stage still finishes through CommitBuildingStage.
    /// </summary>
    public void ForceBuildingStage(int new_buildingStage)
    {
        // Call this when updating a building for instanceof when solving an activity. same as above methods, but no animation
        SetTargetBuildingStage(new_buildingStage);
        CommitBuildingStage();
        UpdateBuildingStageSprite();
    }


    public void SetTargetBuildingStage(int new_buildingStage)
    {
        TargetBuildingStage = new_buildingStage;
        if (DEBUG_CONSTRUCTION) Print($"Target building phase set to {TargetBuildingStage}");
    }

    #region Animations

    /// <summary>
    /// Jumps to fromStage, then animates to toStage over period and commits at the end.
    /// </summary>
    public void TestAnimateBuildingStage(int fromStage, int toStage, float period)
    {
        ForceBuildingStage(fromStage);
        SetTargetBuildingStage(toStage);
        AnimateToTargetBuildingStage(period);
    }

    private void AnimateToTargetBuildingStage(float period)
    {
        StartCoroutine(AnimateToTargetBuildingStageCO(period));
    }

    /// <summary>
    /// Animates from the current to the target stage, then commits unless this is a repair. Special
    /// actions only run the feedback animation and never commit here. When the target equals the
    /// current stage there is nothing to animate, but the commit still happens for non-repairs, so
    /// completion is still checked.
    /// </summary>
    public IEnumerator AnimateToTargetBuildingStageCO(float period, bool isRepair = false, bool isSpecialAction = false)
    {
        if (isSpecialAction)
        {
            yield return feedback.AnimateToTargetBuildingStageCO(period);
            yield break;
        }
        if (TargetBuildingStage == CurrentBuildingStage)
        {
            if (!isRepair)
            {
                CommitBuildingStage();
            }
            yield break; // No need to animate to the same stage
        }

        yield return feedback.AnimateToTargetBuildingStageCO(period, TargetBuildingStage);
        if (!isRepair)
            CommitBuildingStage();
    }

    /// <summary>
    /// isWipAdvancing stays true for the whole sequence: wait for the action to be ready and
    /// committed, animate to the target stage, then stop the work animation unless this is a
    /// repair.
    /// </summary>
    public IEnumerator AnimateWipAdvancingCO(float period, bool isRepair)
    {
        isWipAdvancing = true;
        Print("START WIP ADVANCE");

        yield return WaitForActionReadyAndCommit();

        yield return AnimateToTargetBuildingStageCO(period, isRepair);
        if (!isRepair)
        {
            StopWorkAnimation();
        }

        Print("FINISHED WIP ADVANCE");
        isWipAdvancing = false;
    }

    private void AnimateFullClearingStage(bool explode)
    {
        StartCoroutine(AnimateFullClearingStageCO(explode));
    }

    /// <summary>
    /// Once the action is ready, it either explodes after half a second or spawns the ruins
    /// clearance effect, then animates the sprite to the definition's last stage.
    /// </summary>
    private IEnumerator AnimateFullClearingStageCO(bool explode)
    {
        yield return WaitForActionReadyAndCommit(false, true);

        if (explode)
        {
            this.InvokeM(Explode, 0.5f); // Give time for the workers to get the animations right
        }
        else
        {
            var sfx = Game.I.specialFXHandler.LoadAndSpawnFX("EventAssets/Parametrized/Buildings/PAR_FXBuilding_RuinsClearance", 2f);
            PlaceHere(sfx.gameObject);
        }

        yield return feedback.buildingSpriteFeedback.AnimateToTargetBuildingStageCO(WipStagePeriod, definition.MaxBuildingStages);
    }

    private void Explode()
    {
        feedback.Explosion();
    }

    #endregion

    #endregion

    #region PRODUCTION
    /// <summary>
    /// True when any current worker is insane; DirectAddWorker and GetCurrentInputResources then
    /// use insaneInputResources.
    /// </summary>
    private bool HasInsaneWorker
    {
        get
        {
            for (int i = 0; i < workerPips.Count; i++)
            {
                if (workerPips[i].Insane)
                {
                    return true;
                }
            }
            return false;
        }
    }
    /// <summary>
    /// There is no range check, so the index must be within inputResources.
    /// </summary>
    public Resource GetInputResource (int sequentialIndex)
    {
        return inputResources[sequentialIndex];
    }

    public virtual Resource[] GetCurrentInputResourcesOLD() => definition.InputResources(currentExchangeId, false);

    /// <summary>
    /// Builds the input list for the current exchange into the reused currentInResCache, so callers
    /// get the same list object each time and its contents change on the next call. For definitions
    /// that hold creatures, each amount is forced to the number placed inside; for self-depleting
    /// ones, to the saved cap. Others copy the definition amounts. With an insane worker, the
    /// insane input list is returned instead.
    /// </summary>
    public virtual List<Resource> GetCurrentInputResources()
    {
        if(HasInsaneWorker) return insaneInputResources;

        Resource[] inRes = definition.InputResources(currentExchangeId, false);
        currentInResCache.Clear();

        if (definition.HasCreaturesInsideAsX)
        {
            for (int i = 0; i < inRes.Length; i++)
            {
                currentInResCache.Add(new Resource(inRes[i].type, inRes[i].current));
                currentInResCache[i].ForceTo(NPlacedInside);
            }
        }
        else if (definition.IsSelfDepleting)
        {
            for (int i = 0; i < inRes.Length; i++)
            {
                currentInResCache.Add(new Resource(inRes[i].type, inRes[i].current));
                currentInResCache[i].ForceTo(saveData.Cap);
            }
        }
        else
        {
            for (int i = 0; i < inRes.Length; i++)
            {
                currentInResCache.Add(new Resource(inRes[i].type, inRes[i].current));
            }
        }

        return currentInResCache;
    }

    /// <summary>
    /// Builds a new Resource for each entry with the same type and current amount, leaving the
    /// source array untouched.
    /// </summary>
    private Resource[] CopyResources(Resource[] from)
    {
        Resource[] copy = new Resource[from.Length];

        for (int i = 0; i < from.Length; i++)
        {
            Resource resource = from[i];
            copy[i] = new Resource(resource.type, resource.current);
        }

        return copy;
    }

    private List<Resource> CopyResources(List<Resource> from)
    {
        List<Resource> copy = new List<Resource>(from.Count);

        for (int i = 0; i < from.Count; i++)
        {
            Resource resource = from[i];
            copy.Add(new Resource(resource.type, resource.current));
        }

        return copy;
    }

    public Resource[] GetCurrentOutputResourcesFromDefinition() => definition.OutputResources(currentExchangeId, false);

    #region COST MANAGEMENT
    /// <summary>
    /// Pays the build cost of a planned building, except for instant bonuses. Each cost resource is
    /// first set to its maximum. With the no-cost cheat, the same resources are added through
    /// AddCheatResources before paying. The callback passed to ReserveOrSpendForAction asks for the
    /// resources to float from the pool to this building.
    /// </summary>
    public void PayForPlanned()
    {
        if (isInstantBonus)
            return;

        for (int r = 0; r < BuildCost.Count; r++)
        {
            BuildCost[r].SetToMaximum();
        }

        if (TConfig.I.CheatNoBuildingCosts)
        {
            Game.I.resourcesHandler.AddCheatResources(BuildCost);
        }

        ReserveOrSpendForAction(definition.BuildAction, BuildCost, () =>
        {
            Game.I.floatingManager.GetResourcesFromPool(transform, BuildCost);
        });
    }

    /// <summary>
    /// Undoes a planned building: removes a worker, spawns the clear-planned effect, gives back the
    /// build cost, clears this building from its terrain and restores the terrain's hidden
    /// building.
    /// </summary>
    public void RestoreFromPlanned() {
        RemoveWorker();
        ActCorrect();
        var sfx = Game.I.specialFXHandler.LoadAndSpawnFX("EventAssets/Parametrized/Buildings/PAR_FXBuilding_ClearPlanned", 2f);
        PlaceHere(sfx.gameObject);
        // Skipped under the no-cost cheat, matching PayForPlanned, which adds the cost as cheat
        // resources before paying.
        if (!TConfig.I.CheatNoBuildingCosts)
        {
            RestoreResources(definition.BuildAction, BuildCost);
        }
        terrain.ClearBuilding(false);
        terrain.RestoreHiddenBuilding();
    }
    #endregion

    #region COMMIT
    #region

    // Check state before consuming only INPUT RESOURCES - not INTRINSIC RESOURCES
    // REMINDER!!! CHECK private void ApplyActivation and public void Reactivate!!
    private bool ShouldConsumeInputResources()
    {
        // Production types that are not listed default to true. Products, machines, elder traits
        // and tasks consume only at production stage 0. Creatures always consume. Scales always
        // consume unless scalesLikeProducts is set, which limits them to stage 0.
        bool shouldConsume = true;

        switch (definition.productionType)
        {
            case ProductionType.Products:
            case ProductionType.Machines:
            case ProductionType.ElderTraits:
            case ProductionType.Task:
                shouldConsume = CurrentProductionStage == 0;
                break;
            case ProductionType.Creatures:
                shouldConsume = true; // Executions will keep happening on their own
                break;
            case ProductionType.Scales:
                shouldConsume = true; // Will be consumed by the Fruit Machine
                if (GConfig.I.scalesLikeProducts)
                {
                    shouldConsume = CurrentProductionStage == 0; // Only consumes on first stage;)
                }
                break;
        }

        return shouldConsume;
    }
    #endregion

    /// <summary>
    /// Does nothing unless spendOnCommit is enabled. It then sets each reserved spending resource
    /// to its maximum, shows the spend and produce popups, registers the pending modifications and
    /// empties both lists. A built and activated building then loses one cap point if it is
    /// self-depleting, and depletes its terrain trait when its first input resource is a terrain
    /// trait.
    /// </summary>
    private void CommitResLists_SendPopups()
    {
        if (!GConfig.I.spendOnCommit)
        {
            return;
        }
        for (int i = 0; i < SpendingResLists.Count; i++)
        {
            WorkResList spendingList = SpendingResLists[i];
            for (int j = 0; j < spendingList.Resources.Count; j++)
            {
                spendingList.Resources[j].SetToMaximum();
                feedback.SpendResource(j, spendingList.Resources[j]);
            }
            RegisterPendingModifications(spendingList, Game.I.resourcesPoolGui.PendingTypes);
        }
        // Clearing after the loop means each reservation is committed once; a second call finds
        // empty lists.
        SpendingResLists.Clear();
        for (int i = 0; i < GainingResLists.Count; i++)
        {
            WorkResList gainingList = GainingResLists[i];
            for (int j = 0; j < gainingList.Resources.Count; j++)
            {
                feedback.ProduceResource(gainingList.Resources[j], j);
            }
            RegisterPendingModifications(gainingList, Game.I.resourcesPoolGui.PendingTypes);
        }
        GainingResLists.Clear();

        if (IsBuilt && Activated)
        {
            if (definition.IsSelfDepleting)
            {
                DepleteCap(1);
            }

            if (inputResources.HasElements() && inputResources[0].IsTerrainTrait())
            {
                selectedWorkTerrain.Deplete(inputResources[0].type.TraitDef as ValuedTerrainTrait);
            }
        }
    }
    #endregion

    /// <summary>
    /// Adds v only while the cap is below DepletionCap, then refreshes the popups. Example: a cap
    /// of 3 with DepletionCap 6 and v 2 gives 5; at 6 or more nothing happens.
    /// </summary>
    public void RefillCap(int v)
    {
        if (saveData.Cap < definition.DepletionCap)
        {
            saveData.Cap += v;
            feedback.RefreshOutResourcePopUps();
            feedback.RefreshInResourcePopUps();
            feedback.InResourcePopUps_PopKeepOnABit();
        }
    }

    /// <summary>
    /// Sets the cap straight to DepletionCap when it is below it; a full cap leaves the popups
    /// untouched.
    /// </summary>
    public void RefillCapCompletely()
    {
        if (saveData.Cap < definition.DepletionCap)
        {
            saveData.Cap = definition.DepletionCap;
            feedback.RefreshOutResourcePopUps();
            feedback.RefreshInResourcePopUps();
            feedback.InResourcePopUps_PopKeepOnABit();
        }
    }

    public void DepleteCapCompletely()
    {
        // Passes completely, so the whole remaining cap is removed and the depletion effects run.
        DepleteCap(1, true);
    }

    /// <summary>
    /// Scans both the definition traits and the dynamic traits for Refills_BuildingTrait. Any such
    /// trait makes the building seasonal. Its selector condition sets the correct-season flag when
    /// it matches and the wrong-season flag when it does not, so with several traits both flags can
    /// be true.
    /// </summary>
    public void CheckSeasonalState(out bool isSeasonal, out bool isInCorrectSeason, out bool isInWrongSeason)
    {
        isSeasonal = false;
        isInCorrectSeason = false;
        isInWrongSeason = false;

        foreach (var tP in definition.AllTraits.r)
        {
            if (tP.trait is Refills_BuildingTrait) // Seasonal
            {
                if ((tP.trait as Refills_BuildingTrait).Selector.MatchesCondition()) // Correct season
                {
                    isInCorrectSeason = true;
                    isSeasonal = true;
                }
                else
                {
                    isInWrongSeason = true;
                    isSeasonal = true;
                }
            }
        }

        foreach (var tP in DynamicTraits.Pairs)
        {
            if (tP.ptr.trait is Refills_BuildingTrait) // Seasonal
            {
                if ((tP.ptr.trait as Refills_BuildingTrait).Selector.MatchesCondition()) // Correct season
                {
                    isInCorrectSeason = true;
                    isSeasonal = true;
                }
                else
                {
                    isInWrongSeason = true;
                    isSeasonal = true;
                }
            }
        }
    }

    /// <summary>
    /// Seasonal buildings refill fully in the correct season and otherwise deplete completely; the
    /// correct season wins when both flags are set. Non-seasonal buildings are refilled only on the
    /// first check.
    /// </summary>
    public void CheckCapRefilling(bool firstTime = false)
    {
        CheckSeasonalState(out bool isSeasonal, out bool isInCorrectSeason, out bool isInWrongSeason);

        if (isSeasonal)
        {
            if (isInCorrectSeason)
            {
                RefillCapCompletely();
            }
            else if (isInWrongSeason & firstTime)
            {
                DepleteCapCompletely();
            }
            else if (isInWrongSeason)
            {
                DepleteCapCompletely();
            }
        }
        else if (firstTime)
        {
            RefillCapCompletely();
        }
    }

    // Only the building can check this list, and deplete the resource after each commit!!!
    // If we allow other resources in the input resources, we should discount them when deciding to deplete
    private void DepleteCap(int v, bool completely = false)
    {
        // Example: a cap of 3 with v 1 gives 2. With completely, v becomes 3, giving 0 and
        // triggering depletion.
        if (completely)
        {
            v = saveData.Cap;
        }

        saveData.Cap -= v;

        // At zero or below, the cap is clamped to 0. Each enabled definition flag then acts,
        // ruining the building before clearing it.
        if (saveData.Cap <= 0)
        {
            saveData.Cap = 0;
            if (definition.AutoRuinsOnDepletion)
            {
                terrain.RuinBuilding();
            }
            if (definition.AutoDestroysOnDepletion)
            {
                terrain.ClearBuilding(false);
            }
        }
    }

    /// <summary>
    /// True only at exactly 0; DepleteCap clamps to 0, so it never leaves a negative cap.
    /// </summary>
    public bool HasDepletedCap => saveData.Cap == 0;

    /// <summary>
    /// Finds the first spending list for the action, removes it, registers its pending
    /// modifications and passes each resource to UnreserveOrAdd. If no list matches, it only logs a
    /// warning.
    /// </summary>
    public void UnreserveSpending(WorkAction action)
    {
        bool found = false;
        WorkResList matchingWorkResList = default;
        for (int i = 0; i < SpendingResLists.Count; i++)
        {
            WorkResList wrl = SpendingResLists[i];
            if (wrl.WorkAction == action)
            {
                matchingWorkResList = wrl;
                found = true;
                break;
            }
        }

        if (!found)
        {
            Debug.LogWarning($"Trying to unreserve for action {action} but we do not have it in the spending res list");
            return;
        }

        List<Resource> resources = matchingWorkResList.Resources;
        SpendingResLists.Remove(matchingWorkResList);

        RegisterPendingModifications(matchingWorkResList, Game.I.resourcesPoolGui.PendingTypes);

        for (int i = 0; i < resources.Count; i++)
        {
            Resource resource = resources[i];
            Game.I.resourcesHandler.UnreserveOrAdd(resource);
        }
        Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this);
    }

    /// <summary>
    /// Works like UnreserveSpending for gains: the first matching gaining list is removed and its
    /// resources are passed to the handler's Remove.
    /// </summary>
    public void UnreserveGaining(WorkAction action)
    {
        bool found = false;
        WorkResList matchingWorkResList = default;
        for (int i = 0; i < GainingResLists.Count; i++)
        {
            WorkResList wrl = GainingResLists[i];
            if (wrl.WorkAction == action)
            {
                matchingWorkResList = wrl;
                found = true;
                break;
            }
        }

        if (!found)
        {
            Debug.LogWarning($"Trying to unreserve for action {action} but we do not have it in the gaining res list");
            return;
        }

        List<Resource> resources = matchingWorkResList.Resources;
        GainingResLists.Remove(matchingWorkResList);

        RegisterPendingModifications(matchingWorkResList, Game.I.resourcesPoolGui.PendingTypes);

        for (int i = 0; i < resources.Count; i++)
        {
            Resource resource = resources[i];
            Game.I.resourcesHandler.Remove(resource);
        }
        Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this);
    }

    /// <summary>
    /// Under spendOnCommit, the spending reservation for the action is dropped; otherwise the
    /// caller's restore callback runs instead.
    /// </summary>
    public void UnreserveOrRestoreForAction(WorkAction workAction, System.Action action)
    {
        if (GConfig.I.spendOnCommit)
        {
            UnreserveSpending(workAction);
        }
        else
        {
            action();
        }
    }
    #endregion
}
