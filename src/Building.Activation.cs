/*
 * Handles what happens when the player acts on a building: ActOn runs a chain of guards, then
 * resumes a paused special action, rolls back or pauses the current one, runs an important action
 * override, or dispatches on the Planned, WIP or Built state. Activate, Deactivate,
 * ApplyActivation and ApplyDeactivation keep the activated flag, _weWantThisActivated, effects and
 * global refreshes in step. Resource payment goes through reserve-or-spend wrappers, and refunds
 * go through unreserve-or-restore wrappers. When workers are short, TryForceRemovalFromJobs fills
 * the shared freed* lists in a selection phase and then reads them back to restaff or shut down
 * each building it took a pip from.
 */
using UnityEngine;
using Cat;
using System.Collections.Generic;
using System.Linq;
using Cat.Audio;
using Cat.Tutorial;
using Cat.Gui;
using System;
using Debug = Cat.Debug;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
    /// <summary>
    /// Tries to free enough busy pips from other jobs so this building can run the given action.
    /// Pips already free count first, and each loop iteration frees at most one busy pip. The freed
    /// pips are stored in the four parallel freed* lists, index-aligned once freedPips' leading free
    /// pips are skipped.
    /// </summary>
    public void TryForceRemovalFromJobs(WorkAction action, int param = 0)
    {
        // The required count is always computed with parameter 0, whatever param was passed. The
        // free pips below do use param.
        int nRequiredPips = this.NeededWorkersFor(action, 0);
        List<Pipo> available = Game.I.pipsHandler.GetWorkableFreePips(this, action, param);

        int nAvailablePips = available.Count;

        if (VERBOSE_FORCE_REMOVAL){
            Print($"[FORCE] Trying to force removal for {action}. N needed: {nRequiredPips} N free workables: {nAvailablePips}");
        }

        freedActions.Clear();
        freedParams.Clear();
        freedBuildings.Clear();
        freedPips.Clear();

        // Pips that are already free are put into freedPips only so the busy-pip filter skips
        // them. They have no matching entries in freedBuildings, so the second loop reads freedPips
        // past them.
        freedPips.AddRange(available);

        // Runs once per missing worker. For example, needing 3 pips with 1 free gives two
        // iterations. If the free pips already cover the need, the body never runs, freedBuildings
        // stays empty, and the second phase does nothing. An iteration that finds no pip still
        // counts, so the loop always ends.
        for (int i = nAvailablePips; i < nRequiredPips; i++)
        {
            bool forcedARemoval = false;

            // The candidate list is rebuilt every iteration. TryFreeingPipo does not move a pip,
            // so a pip chosen earlier is still busy and is excluded only by the freedPips check in
            // the filter.
            List<Pipo> busyPips = MonoSingleton<PipsHandler>.I.GetAllWorkableBusyPips();

            if (!ALLOW_FORCE_REMOVAL_FROM_SPECIAL_ACTIONS)
            {
                // With special-action removal disabled, only pips doing a plain Use job stay as
                // candidates.
                busyPips.RemoveWhere(x => x.workAction != WorkAction.Use);
            }

            // A candidate must be able to work this action here, must have a working building, and
            // that building's current action must be removable with respect to its spending. It
            // also must not already be free or already chosen.
            busyPips.RemoveWhere(x => { 
                if (!CanWorkHere(x, action, 0)) return true;
                if (!x.HasWorkingBuilding()) return true;
                if (!x.WorkingBuilding.CanRemoveCurrentActionBasedOnSpending(false)) return true;
                if (freedPips.Contains(x)) return true;

                return false;
            });

            // we want to sort these pips by the distance in the actions we're removing them.

            busyPips.SortBy<Pipo>(SortForForcedRemoval);
            
            if (VERBOSE_FORCE_REMOVAL){
                Print($"[FORCE] PIPS THAT WE COULD FORCE SELECT: ({busyPips.Count}) {busyPips.ToJoinedString()}");
            }
            // The fallbacks list is shared state, reset per iteration. It holds professionals
            // working in a building of their own profession, and those pips are tried only when no
            // other candidate can be freed.
            fallbacks.Clear();

            // first pass tries non-workers
            foreach (Pipo pipo in busyPips)
            {
                // Such pips are skipped in the first pass. Because fallbacks is filled in
                // candidate order, the second pass keeps the same ordering.
                if (pipo.WorkingBuilding.definition.IsProfessional && (pipo.WorkingBuilding.definition.jobDefinition == pipo.jobDefinition))
                {
                    fallbacks.Add(pipo);
                    continue;
                }

                // TryFreeingPipo only decides and reports where the pip came from. The actual
                // release happens in the second phase.
                forcedARemoval = TryFreeingPipo(pipo, out Building freedBuilding, out WorkAction freedAction, out int freedParam);
                if (forcedARemoval){
                    // All four lists are appended together, so freedBuildings[i], freedActions[i]
                    // and freedParams[i] describe the pip at freedPips[nAvailablePips + i].
                    freedBuildings.Add(freedBuilding);
                    freedActions.Add(freedAction);
                    freedParams.Add(freedParam);
                    freedPips.Add(pipo);
                    // At most one pip is freed per iteration, so each freed pip matches exactly
                    // one missing worker.
                    break;
                }
            }
            
                
            // second pass tries workers
            if (!forcedARemoval)
            {
                // This pass runs only when no non-professional candidate could be freed this
                // iteration.
                foreach (Pipo pipo in fallbacks)
                {
                    forcedARemoval = TryFreeingPipo(pipo, out Building freedBuilding, out WorkAction freedAction, out int freedParam);
                    if (forcedARemoval){
                        freedBuildings.Add(freedBuilding);
                        freedActions.Add(freedAction);
                        freedParams.Add(freedParam);
                        freedPips.Add(pipo);
                        break;
                    }
                }
            }

            if (VERBOSE_FORCE_REMOVAL && !forcedARemoval){
                Print($"[FORCE] Force removal could not find any Pip for {name} and action {action}");
            }
        }

        // here, we've already taken pips into the buildings we need to. Moving the pips off the buildings they forced removal from, could empty an additional building.
        // Because of that, we also have to re-evaluate each one of the buildings that we had to forcefully utilize an action of.

        for (int i = 0; i < freedBuildings.Count; i++)
        {
            // Each entry is a building that is about to lose one pip. The step decides whether
            // that building can keep running its action.
            Building building = freedBuildings[i];
            WorkAction freedAction = freedActions[i];
            int freedParam = freedParams[i];

            // The offset skips the already-free pips at the front of freedPips. For example, with
            // 2 free pips the first taken pip sits at index 2.
            Pipo originalFreePip = freedPips[nAvailablePips + i];
            List<Pipo> availability = Game.I.pipsHandler.GetWorkableFreePips(building, freedAction, freedParam).ToList();
            // Pips reserved for this building, whether already free or taken from elsewhere, are
            // removed so they are not offered back as replacements.
            availability.RemoveWhere(p=>freedPips.Contains(p));
            

            int nPotentiallyWorkingPips = availability.Count;

            // NWorkers - 1 counts the workers left once the taken pip goes.
            int currentWorkers = building.NWorkers - 1;

            int nNeededWorkers = NeededWorkersForAction(building, freedAction, freedParam);
            
            // Example: the building needs 3 workers, has 3 now (2 remaining), and 1 free pip could
            // come, so 1 + 2 >= 3 and the action continues.
            bool hasEnoughPips = nPotentiallyWorkingPips + currentWorkers >= nNeededWorkers;

            if (VERBOSE_FORCE_REMOVAL){
                Debug.LogError($"[FORCE] nPipsThatCouldWorkThere {nPotentiallyWorkingPips} nRequiredPips {nNeededWorkers} on {building.name} doing {freedAction}-{freedParam}");
            }

            if (hasEnoughPips)
            {
                // hasEnoughPips also holds with no free pip when the remaining workers alone meet
                // the requirement; then the taken pip leaves with no replacement.
                Pipo newWorker = availability.FirstOrDefault();

                if (VERBOSE_FORCE_REMOVAL){
                    Debug.LogError($"[FORCE] REPLACING FREE WORKER {originalFreePip} WITH {newWorker} TO {building.name} doing {freedAction}-{freedParam}");
                }

                // The taken pip is released first (alreadyChosenPip). After that the replacement is assigned on both the building
                // side and the pip side.
                building.FreeLastPipFromWorking(keepTools: false, alreadyChosenPip: originalFreePip);
                // With no free replacement, the building only loses the taken pip and keeps
                // running on its remaining workers.
                if (newWorker != null)
                {
                    // TakeWorker registers the pip on the building, and SetWorkingBuilding points
                    // the pip at the building. Both sides are set here.
                    building.TakeWorker(new ActionAssignment(freedAction, freedParam), newWorker, true);
                    newWorker.SetWorkingBuilding(building, freedAction, freedParam);
                }

                // For special actions, the creature assignment is rebuilt from the action's
                // current worker and target creatures, so it reflects the swapped pip.
                if (freedAction != WorkAction.Use)
                {
                    var creatures = building.CurrentActionLogic.WorkerAndTargetCreatures;
                    Game.I.specialCreatureActionLibrary.ChangeCreaturesInAssignment(building, creatures.ToArray());
                }
            }
            else
            {
                
                if (VERBOSE_FORCE_REMOVAL){
                    Debug.LogError($"[FORCE] Removing {originalFreePip.name} from {building.name} doing {freedAction} without a replacement");
                }

                // Stays false unless the action is paused mid-way. In that case
                // TryRollbackCurrentAction pauses the action and removes its workers, and the
                // clean removal below is skipped so the paused action is not cleared.
                bool rolledBackWithParticipants = false;

                if (freedAction != WorkAction.Use)
                {
                    if (freedAction == WorkAction.Build)
                    {
                        // A Build action that cannot be staffed is cancelled.
                        // DeactivateBuildAction also refunds the build cost when the building is
                        // only planned.
                        building.DeactivateBuildAction();
                    }
                    else
                    {
                        // gotta send this pip to the pending rollbacks...
                        if (ActionLogic.ALLOW_PAUSING_ACTIONS && building.IsInMidSpecialAction)
                        {
                            rolledBackWithParticipants = true;
                        }
                        // The call passes fromSideAction false and pop true. Because of this, no
                        // confirmation question is posed, and blocked rollbacks still show their
                        // reason.
                        building.TryRollbackCurrentAction(false, true);
                    }
                }

                if (!rolledBackWithParticipants)
                {
                    // This removes every worker, clears the assignment and deactivates the
                    // building, restoring its input resources.
                    building.CleanRemoveFromCurrentAction();
                }

                // Marks the building as auto-removed and shows the pip icon. Both are reset the
                // next time the building is hovered (Enter).
                building.ShowFeedbackAutoRemoved();
            }
            
        }
    }

    /// <summary>
    /// Gives professionals a key of 3 and everyone else 0.
    /// </summary>
    private int SortHandymenFirstPips(Pipo x)
    {
        if (x.IsProfessional)
        {
            return 3;
        }

        return 0;
    }

    /// <summary>
    /// Builds a sort key for force-removal candidates. The tier is 3 for pips on a special action,
    /// 2 for professionals, 1 for pips in buildings needing more than one worker, and 0 otherwise.
    /// The tier is scaled by 10000 and the squared distance is added. Example: a non-professional
    /// doing Use in a building with neededWorkersMin 2, at squared distance 250.7, gets 1 * 10000 +
    /// 250 = 10250.
    /// </summary>
    private int SortForForcedRemoval(Pipo x){

        int priority = 0;
        if (x.workAction != WorkAction.Use)
        {
            priority = 3;

        } else if (x.IsProfessional){
            priority = 2;
        } else if (x.HasWorkingBuilding() && x.WorkingBuilding.definition.neededWorkersMin > 1)
        {
            priority = 1;
        }

        // now, by distance...

        float squareDist = MathController.DistanceSquared2D(x.tr.position, tr.position);
        // The cast truncates the squared distance to a whole number.
        return priority * 10000 + (int)squareDist;
    }

    /// <summary>
    /// Decides whether a busy pip may be pulled from its building. On success it reports the
    /// building, action and param so the caller can restaff or shut down that building. On failure
    /// the outputs stay null, NONE and 0.
    /// </summary>
    private bool TryFreeingPipo(Pipo pipo, out Building freedBuilding, out WorkAction freedAction, out int freedParam)
    {
        freedBuilding = null;
        freedAction = WorkAction.NONE;
        freedParam = 0;

        WorkAction workAction = pipo.workAction;
        // The param comes from the building's current action choice, so it matches the job the pip
        // is doing.
        int param = pipo.WorkingBuilding.ActionChoice.param;
        Building building = pipo.WorkingBuilding;

        // NONE is treated as Use.
        if (workAction == WorkAction.NONE) workAction = WorkAction.Use;

        var workablePipsList = Game.I.pipsHandler.GetWorkableFreePips(building, workAction, param).ToList();

        int nPotentiallyWorkingPips = workablePipsList.Count;

        // Excludes the pip under consideration from the building's remaining workforce.
        int currentWorkers = building.NWorkers - 1;

        int nNeededWorkers = NeededWorkersForAction(building, workAction, param);

        // True when free pips plus the remaining workers can still meet the action's need, so the
        // building would keep running after losing this pip.
        bool hasEnoughPips = nPotentiallyWorkingPips + currentWorkers >= nNeededWorkers;

        bool canForceAction = false;

        // Nothing can be forced without the removal config flag. With it, the pip is taken if it
        // is replaceable or the player has force-action mode on.
        if (CanForceRemoveFromJobs)
        {
            if (hasEnoughPips || ForceRemovalOfJob)
            {
                if (workAction == WorkAction.Use)
                {
                    canForceAction = true;
                }
                else if (workAction == WorkAction.Build)
                {
                    canForceAction = true;
                }
                else
                {
                    // Other special actions may be interrupted only when the building's current
                    // action logic can pause mid-action.
                    canForceAction = pipo.WorkingBuilding.CurrentActionLogic.CanPauseMidAction;
                }
            }
        }

        if (canForceAction)
        {
            freedBuilding = building;
            freedAction = workAction;
            freedParam = param;

            if (VERBOSE_FORCE_REMOVAL){
                Debug.LogError($"[FORCE] Force Removal of {pipo.name} from {building.name} doing {workAction}-{param}");
            }

        }else
        {
            if (VERBOSE_FORCE_REMOVAL){
                Debug.LogError($"[FORCE] Could not force removal of {pipo.name} from {building.name} doing {workAction}-{param} (others could replace? {hasEnoughPips})");
            }
        }

        return canForceAction;
    }

    /// <summary>
    /// Sets the auto-removed flag and icon and refreshes the warning signs. Enter clears both the
    /// flag and the icon.
    /// </summary>
    private void ShowFeedbackAutoRemoved()
    {
        _weAutoRemovedWorker = true;
        TemporaryStateIcon = Game.I.spritesHandler.pipAdultIcon;
        feedback.CheckShowWarningSigns(false, false);
    }

    /// <summary>
    /// A plain Use job needs the definition's minimum workers. Every other action takes its count
    /// from that action's logic definition.
    /// </summary>
    static int NeededWorkersForAction(Building b, WorkAction action, int param)
    {
        if (action == WorkAction.Use)
        {
            return b.definition.neededWorkersMin;
        }
        else
        {
            return b.ActionLogicFor(action, param).Definition.NeededWorkers;
        }
    }

    private void CleanRemoveFromCurrentAction()
    {
        if (VERBOSE_FORCE_REMOVAL){
            Debug.LogError("[FORCE] CleanRemoveFromCurrentAction building "+name);
        }

        // Walks backwards and re-checks the count, because removing one pip can shrink workerPips,
        // even by more than one entry.
        for (int i = workerPips.Count - 1; i >= 0; i--)
        {
            if (workerPips.Count > i)
            {
                workerPips[i].CleanRemoveFromCurrentAction(true);
            }
        }

        // Workers are released first, then the assignment is cleared and the building deactivated.
        AutoRemoveAssignment(false);
        ApplyDeactivation();
    }
    
    /// <summary>
    /// Requires both the global flag and the force-action mode of the advanced interaction handler.
    /// </summary>
    public static bool ForceRemovalOfJob {
        get
        {
            return ALLOW_FORCE_REMOVAL_OF_JOB && AdvancedInteractionHandler.ForceActionOn;
        }
    }

    /// <summary>
    /// Depends only on the global flag, not on this building.
    /// </summary>
    public bool CanForceRemoveFromJobs {
        get
        {
            return ALLOW_FORCE_REMOVAL_OF_JOB;            
        }
    }

    /// <summary>
    /// Activate sets this wish flag, and DeactivateBuildAction and ApplyDeactivation clear it. It
    /// can differ from activated, because Deactivate alone leaves it unchanged.
    /// </summary>
    public bool WeWantThisActivated()
    {
        return _weWantThisActivated;
    }

    /// <summary>
    /// Unless zero-output building is allowed, a building whose current exchange has outputs must
    /// produce a positive amount. The terrain must always accept the definition.
    /// </summary>
    public bool CanBuildOnCurrentTerrain()
    {
        bool canBuild = true;

        if (!GConfig.I.canBuildWithZeroOutput)
        {
            if (HasOutputResources())
            {
                canBuild = canBuild && ProducedOutputIsPositive();
            }
        }

        canBuild = canBuild && terrain.IsDefBuildableOn(definition);

        return canBuild;
    }

    /// <summary>
    /// For an elder-trait producer, production fails when the elder already has the trait. An empty
    /// output list always fails. With zeroCreatureIsOk, any creature output passes even at zero
    /// amount. Otherwise some output needs a max above zero.
    /// </summary>
    private bool CanActuallyProduceSomeOutput(bool zeroCreatureIsOk = true, bool verbose = false)
    {
        if (IsOfProductionType(ProductionType.ElderTraits))
        {
            Elder elder = Game.I.elder;
            TraitDefinition producedTrait = ProducedTraitDef();

            if (elder.HasTrait(producedTrait))
            {
                return false;
            }
        }

        if (!outputResources.HasElements())
        {
            if (verbose) Debug.LogError("CanActuallyProduceSomeOutput "+name+" has NO output resources");
            return false;
        }

        if (zeroCreatureIsOk)
        {
            if (AnyOutputResIsCreature())
            {
                return true;
            }
        }

        for (int i = 0; i < outputResources.Length; i++)
        {
            if (outputResources[i].max > 0)
            {
                return true;
            }
        }

        if (verbose) Debug.LogError("CanActuallyProduceSomeOutput " + name + " can NOT produce anything");

        return false;
    }

    public bool AnyOutputResIsCreature()
    {
        for (int i = 0; i < outputResources.Length; i++)
        {
            if (outputResources[i].IsCreature())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks every exchange the definition offers, not only the current one, and matches resource
    /// types by ID.
    /// </summary>
    public bool AnyExchangeCouldConsume(ResourceType rType)
    {
        for (int i = 0; i < definition.AvailableResourceExchangesList.Item.Count; i++)
        {
            ResourceExchange exchange = definition.AvailableResourceExchangesList.Item[i];

            for (int j = 0; j < exchange.inputResources.Length; j++)
            {
                if (exchange.inputResources[j].type.ID == rType.ID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// While WIP, only the build worker count matters. Otherwise the definition decides.
    /// </summary>
    public bool NeedsWorkers()
    {
        if (IsState(BuildingState.WIP))
        {
            return definition.BuildWorkersNumber > 0;
        }

        return definition.NeedsWorkers();
    }

    public bool RequiresInputResources()
    {
        // Buildings that hold creatures inside never report input requirements.
        if (definition.HasCreaturesInsideAsX)
        {
            return false;
        }

        return definition.HasInputResources(currentExchangeId);
    }

    public bool HasOutputResources()
    {
        return definition.HasOutputResources(currentExchangeId);
    }

    /// <summary>
    /// A locked current exchange counts as producing nothing, whatever its outputs are.
    /// </summary>
    public bool ProducedOutputIsPositive()
    {
        if (!definition.IsExchangeUnlocked(currentExchangeId))
        {
            return false;
        }

        for (int i = 0; i < outputResources.Length; i++)
        {
            if (outputResources[i].max > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks in order and stops at the first failure: consumption disabled or no inputs passes,
    /// then a creature in the first input slot must be occupiable, then a self-depleting building
    /// must have capacity left, then the inputs must be payable. With pop set, each failure shows
    /// its own popup.
    /// </summary>
    public bool HasEnoughResourcesForProduction(bool pop = false)
    {
        if (!ShouldConsumeInputResources())
        {
            return true;
        }

        if (!RequiresInputResources())
        {
        return true;
        }

        // first case: we need a creature as input
        if (inputResources[0].IsCreature() && !CanOccupyCreature(inputResources[0].GetRelatedCreatureDefinition(), definition.IsHuntingBuilding, out Creature placeholderCreature))
        {
            if (pop)
            {
                EH.I.Pop("no_creature_to_occupy", inputResources[0].type.GetPrettyName());
            }
            return false;
        }

        // second case: we need that the workshop isn't depleted already:
        if (definition.IsSelfDepleting && saveData.Cap == 0)
        {
            if (pop)
            {
                EH.I.Pop("nodepletion");
            }
            return false;
        }

        // third case: we need resources to pay for the production:
        if (TConfig.I.CheatNoBuildingCosts)
        {
            // With the cheat on, the inputs are added to the pool before the payment check, so
            // that check passes.
            Game.I.resourcesHandler.AddCheatResources(inputResources.ToList());
        }

        // The combined check comes first. Then each non-creature input is checked alone to find
        // which ones are missing and pulse them.
        if (!Game.I.resourcesHandler.CanPayFor(inputResources))
        {
            bool hasWarned = false;
            List<ResourceType> missingResourceList = new List<ResourceType>();

            for (int i = 0; i < inputResources.Length; i++)
            {
                Resource res = inputResources[i];

                if (res.IsCreature()) continue;

                if (!Game.I.resourcesHandler.CanPayFor(res))
                {
                    Game.I.resourcesPoolGui.PulseError(res);

                    missingResourceList.Add(res.type);

                    hasWarned = true;
                }
            }

            // If the combined check failed but no single non-creature input failed, hasWarned
            // stays false and the method returns true.
            if (hasWarned)
            {
                if (pop)
                {
                    EH.I.Pop("noresources_specific", missingResourceList.ToJoinedStringGame());
                }
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Same guards as for full production, but checks only the single input at sequentialIndex.
    /// </summary>
    public bool HasEnoughResourcesForInput(int sequentialIndex)
    {
        if (!ShouldConsumeInputResources())
        {
            return true;
        }

        if (!RequiresInputResources())
        {
            return true;
        }
        return Game.I.resourcesHandler.CanPayFor(GetInputResource(sequentialIndex));
    }

    public bool HasMultipleExchanges()
    {
        return definition.HasMultipleExchanges();
    }

    void ActCorrect(float pitchOffset = 0f)
    {
        EH.ActCorrect(this, pitchOffset);
    }

    void ActError()
    {
        EH.ActError(this);
    }

    /// <summary>
    /// Called by some scripts, like the manager, to make a building act in a way that makes sense contextually
    /// </summary>
    public void ActOn()
    {
        // The guards run in order: a skipped interaction frame, the first tutorial section not yet
        // completed, a running action animation, the dwelling spawn cheat, then blocked input
        // unless ignoreInputBlocking is set. Each returns before any state changes.
        if (BuildingPlacementHandler.SkipFrameDuringInteractions > 0) return;

        // special case, tutorial section, blocking interaction. Early return.
        if (!Game.I.tutorialController.IsSectionCompleted(TutorialController.TutorialSection.Start1))
        {
            return;
        }

        if (isAnimatingAction)
        {
            return;
        }

        // general block
        if (TConfig.I.CheatSpawnPips && this is BuildingDwelling)
        {
            for (int i = 0; i < 10; i++)
            {
                Game.I.creaturesHandler.SpawnCheatCreatureAt(this);
            }
            return;
        }

        if (!Game.I.CanAct() && !ignoreInputBlocking)
        {
            return;
        }

        // aux methods
        Game.I.buildingsHandler.CleanReservedFood();

        // if it's paused
        if (ActionLogic.ALLOW_PAUSING_ACTIONS && ActionChoice.HasSpecialAction() && (!HasWorkers()) && CurrentActionLogic.CanPauseMidAction)
        {
            // Reached for a paused special action that has no workers and can pause. This path
            // tries to restaff it, using force removal if enabled, and then either reassigns the
            // action or reports missing workers. It returns before the production refresh and
            // status handling at the end.
            bool have = CurrentActionLogic.HasWorkersForThis();
            if (!have)
            {
                if (CanForceRemoveFromJobs && ForceRemovalOfJob)
                {
                    TryForceRemovalFromJobs(CurrentActionLogic.Action);
                    // Re-checked because force removal may free fewer pips than needed.
                    have = CanAddWorkers(CurrentActionLogic.Action, false);
                }
            }
            if (!have)
            {
                EH.I.Pop_NoWorker(CurrentActionLogic.Action, this, CurrentActionLogic.Definition.NeededWorkers);
            }else
            {
                ReassignCurrentAction();
            }

            return;
        }

        // can rollback cur assignment
        if (!TryRollbackCurrentAction(pop: true))
        {
            // can't rollback, but can perform another action

            if (TryOverrideAction()) { }
            else
            {
                // Reached only when rollback did not handle the interaction and no important
                // override ran. With PLAN_SEPARATE_FROM_WORKER, a planned building takes the same
                // path as a WIP one; otherwise it is restored from the planned state.
                if (state == BuildingState.Planned)
                {
                    if (PLAN_SEPARATE_FROM_WORKER)
                    {
                        ActOnWhileWIP();
                        
                    }
                    else
                    {                        
                        RestoreFromPlanned();    
                    }
                }
                else if (state == BuildingState.WIP)
                {
                    ActOnWhileWIP();
                }
                else if (state == BuildingState.Built)
                {
                    ActOnWhileBuiltLogic();
                }

                // well... if we got there, we tried...
            }
        }

        // Runs on every path that gets this far, including after a successful rollback.
        feedback.RefreshProduction();

        if (DEBUG_CONSTRUCTION)
        {
            Print($"WE WANT IT ACTIVATED? {_weWantThisActivated}");
        }

        // ++ verify if it affects the state ++ //
        Game.I.buildingsHandler.HandleBuildingStatusChange(false, false, true);
    }

    /// <summary>
    /// A repair in progress is left alone. With no workers, this tries to assign the build action;
    /// with workers, a second interaction cancels the build.
    /// </summary>
    void ActOnWhileWIP()
    {
        if (ActionChoice.action == WorkAction.Repair)
        {
            return;
        }

        if (!HasWorkers())
        {
            WorkAction buildAction = definition.BuildAction;

            // Forcing here needs the special-action flag as well as the general force-removal
            // conditions.
            bool forciblyRemoveJob = ALLOW_FORCE_REMOVAL_ON_SPECIAL_ACTIONS && CanForceRemoveFromJobs && ForceRemovalOfJob;

            // The first check passes false as its second argument when forcing is possible. It is
            // repeated with the default only after force removal ran.
            bool canAct = CanAddWorkers(buildAction, !forciblyRemoveJob);

            if (!canAct)
            {
                if (forciblyRemoveJob)
                {
                    TryForceRemovalFromJobs(WorkAction.Build);
                    canAct = CanAddWorkers(buildAction);
                }
            }

            // we let ourselves add workers

            if (canAct)
            {
                // A planned building that cannot pay its build cost returns here before any worker
                // or payment change.
                if (IsState(BuildingState.Planned) && (!Game.I.resourcesHandler.CheckCanPayCost(BuildCost, true)))
                {
                    return;
                }

                // planned buildings autonomously pay resources per turn:
                if (!definition.BuildsAutonomously || IsState(BuildingState.Planned))
                {
                    // Autonomous builders skip assigning workers unless they are only planned. The
                    // callback is empty, and one worker is requested.
                    PerformBasicAction(buildAction, 0, () => { }, 1);
                }

                if (!TConfig.I.CheatNoBuildingCosts)
                {
                    if (IsState(BuildingState.Planned))
                    {
                        // The cost paid here is refunded by DeactivateBuildAction while the
                        // building is still planned.
                        PayForPlanned();
                    }
                }

                ActivateWith(buildAction);
                ActCorrect();
                return;
            }
        }
        else
        {
            DeactivateBuildAction();
        }
    }

    /// <summary>
    /// Undoes ActOnWhileWIP: removes the worker, deactivates, clears the wish flag and the action
    /// choice, refunds the build cost of a planned building (unless the cost cheat is on), and
    /// plays a slightly higher confirm sound.
    /// </summary>
    public void DeactivateBuildAction()
    {
        RemoveWorker(false);
        Deactivate();
        _weWantThisActivated = false;
        UpdateActivationFeedback();
        ActionChoice.ClearAction();
        if (!TConfig.I.CheatNoBuildingCosts && IsState(BuildingState.Planned))
        {
            RestoreResources(definition.BuildAction, BuildCost);
        }
        ActCorrect(0.05f);
    }

    /// <summary>
    /// Strange for a building to call this method...? But, who else keeps track of active buildings?
    /// </summary>
    public void CheckTaskCompletion(bool add, BuildingDefinition taskDef)
    {
        // Acts only when at most one turn remains on the action choice.
        if (saveData.actionChoice.remainingTurns > 1) return;

        if (taskDef == null) return;

        int currentCost = taskDef.BuildCost.Turns;

        int remainingTurnsInPip = saveData.actionChoice.remainingTurns;

        if (add)
        {
            // Reserves the task output for a one-turn task with 0 turns left, or for any task with
            // exactly 1 left. For example, cost 3 with 1 left reserves, while cost 3 with 0 left
            // does nothing.
            if ((currentCost == 1 && remainingTurnsInPip == 0) || (remainingTurnsInPip == 1))
            {
                ReserveGaining(WorkAction.Task, taskDef.taskEndOutput);
            }
        }
        else
        {
            // On removal, both the gained and the spent reservations for the task are released.
            UnreserveGaining(WorkAction.Task);
            UnreserveSpending(WorkAction.Task);
        }
    }

    void ActivateWith(WorkAction action)
    {
        Activate();
        UpdateActivationFeedback();
        if (action != WorkAction.Build) ActCorrect();

        // Only Plant overrides the penalization, using its action logic's turn count. Other
        // actions pass 0.
        int overridePenalization = 0;

        if(action == WorkAction.Plant){
            ActionLogic logicForAction = ActionLogicFor(action);
            SubTurnCost turnCostForBuild = logicForAction.Cost(true);
            overridePenalization = turnCostForBuild.Turns;
        }

        ActionChoice.AssignAction(action, overridePenalization: overridePenalization);


    }

    /// <summary>
    /// Returns true when the interaction was consumed: rolled back, paused, or blocked, in which
    /// case tryRollbackWithError is set. It returns false when ActOn should go on to override or
    /// state handling. A Build-type action other than Rebuild on an unplanted building returns
    /// false, so ActOnWhileWIP cancels the build instead.
    /// </summary>
    public bool TryRollbackCurrentAction(bool fromSideAction = false, bool pop = true)
    {
        tryRollbackWithError = false;

        // because it can be actioned with a planted, even not planted state
        if (!definition.IsPlanted && ActionUtils.IsBuildAction(ActionChoice.action) && ActionChoice.action != WorkAction.Rebuild)
        {
            return false;
        }

        if (!this.ActionChoice.HasParametricAction())
        {
            return false;
        }

        if (!CanRemoveCurrentActionBasedOnSpending(pop))
        {
            tryRollbackWithError = true;
            return true;
        }

        // For an action already under way: a side-menu request asks for confirmation and rolls
        // back only on confirm, returning false meanwhile; otherwise a pausable action is paused,
        // taken off the special-action library and stripped of its workers.
        if (ActionLogic.ALLOW_PAUSING_ACTIONS && IsInMidSpecialAction)
        {
            if (fromSideAction)
            {
                Game.I.confirmationMessage.PoseQuestion(Cat.Localization.LocalizationEngine.GetText("question_rollback_action", ActionChoice.Definition.GetPrettyName()),
                    () =>
                    {
                        RollbackCurrentAction();
                        Game.I.buildingActionMenu.Hide();
                    }, null, false);

                return false;
            }
            else if (CurrentActionLogic.CanPauseMidAction)
            {
                ActionChoice.PauseAction();
                Game.I.specialCreatureActionLibrary.RemoveFromSpecialAction(this);
                RemoveAllWorkers(false);
                tryRollbackWithError = false;
                return true;
            }
        }

        // A mid-action that can neither pause nor roll back is blocked, with its reason shown when
        // pop is set.
        if (CheckCannotRollback(pop))
        {
            tryRollbackWithError = true;
            return true;
        }

        RollbackCurrentAction();

        return true;
    }

    public bool CheckCannotRollback(bool pop)
    {
        if (CurrentActionLogic == null) return false;

        if (!CurrentActionLogic.CanRollbackMidAction && IsInMidSpecialAction)
        {
            if (pop)
            {
                EH.I.Pop(CurrentActionLogic.NoRollbackReason);
                Game.I.cursorGui.PopText(CurrentActionLogic.NoRollbackReason);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Example: an action costing 3 turns with 2 remaining is mid-action, while one with 3
    /// remaining has not started. Actions of one turn or fewer are never mid-action.
    /// </summary>
    public bool IsInMidSpecialAction
    {
        get
        {
            if (!this.ActionChoice.HasSpecialAction())
            {
                return false;
            }

            int turns = CurrentActionLogic.Cost(true).Turns;

            if (turns <= 1) return false;

            return this.ActionChoice.remainingTurns < turns;
        }
    }

    /// <summary>
    /// The action logics are shared objects in the handler's dictionary. Each one is pointed at
    /// this building for the call and then pointed back at its previous building. The search stops
    /// at the first logic for which func returns true.
    /// </summary>
    public bool IterateActionLogics(Func<ActionLogic, bool> func)
    {
        foreach (var pair in Game.I.buildingsHandler.ActionLogicsDict.Keys)
        {
            ActionLogic logic = Game.I.buildingsHandler.ActionLogicsDict[pair];
            Building originalAttachedBuilding = logic.building;
            logic.building = this;
            bool result = func.Invoke(logic);
            logic.building = originalAttachedBuilding;

            if (result)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An unruly worker blocks the interaction and still counts as handled. A building that already
    /// has an action is not overridden. Otherwise the first important logic that could perform and
    /// does perform wins.
    /// </summary>
    bool TryOverrideAction()
    {
        for (int i = 0; i < workerPips.Count; i++)
        {
            if (workerPips[i].Unruly)
            {
                Game.I.cursorGui.PopText("nounruly");
                NoActivationFeedback();
                return true;
            }
        }

        if (ActionChoice.HasAction())
        {
            return false;
        }

        return IterateActionLogics(logic =>
       {
           if (logic.Important)
           {
                if (logic.CouldPerform(false) && logic.TryPerform(false))
                {
                    return true;
                }
           }

           return false;
       });
    }

    protected virtual void ActOnWhileBuiltLogic()
    {
        if (TryOverrideAction()) return;

        Action_ToggleActivation();
    }

    /// <summary>
    /// Toggles on the activated flag. Activation needs CanBeActivated, otherwise the error feedback
    /// plays; deactivation is checked inside its own method.
    /// </summary>
    public void Action_ToggleActivation()
    {
        if (!activated)
        {
            if (CanBeActivated(false, true, true))
            {
                ActOnWhileBuiltLogic_ActivateLogic();
            }
            else
            {
                ActError();
            }
        }
        else
        {
            ActOnWhileBuiltLogic_DeactivateLogic();
        }
    }

    /// <summary>
    /// Goes through the full ActOn path, with all its guards, rather than activating directly.
    /// </summary>
    public void Debug_TryToActivate()
    {
        if (!activated && CanBeActivated(false, false, false))
        {
            ActOn();
        }
    }

    /// <summary>
    /// Tasks bypass the normal Use path and run the Task action logic with this building and its
    /// terrain as targets. Other buildings request the Use action with the minimum worker count and
    /// pass ApplyActivation as its callback.
    /// </summary>
    public void ActOnWhileBuiltLogic_ActivateLogic()
    {
        // special case for tasks:
        if (definition.IsTask())
        {
            var logic = ActionLogicFor(WorkAction.Task);
            logic.SetTargets(terrain, this, null, this);
            logic.TryPerform(false);
            return;
        }

        StaticInput.RefreshStoppingGridFocusFlag();
        PerformBasicAction(WorkAction.Use, 0, ApplyActivation, definition.neededWorkersMin);
    }

    /// <summary>
    /// The guard makes repeated calls harmless. Inputs are spent only on the first activation.
    /// </summary>
    public void ApplyActivation()
    {
        if (Activated) return;

        Activate();
        SpendAllInputsAndCheckReservingProduction();
        if (!definition.IsDwelling())
        {
            ActCorrect();
        }

        UpdateActivationFeedback();
        Game.I.buildingsHandler.HandleBuildingStatusChange(false, false, true);
    }

    /// <summary>
    /// Nothing happens when the building is already inactive or CanBeDeactivated refuses.
    /// </summary>
    void ActOnWhileBuiltLogic_DeactivateLogic()
    {
        if (!activated) return;

        if (!CanBeDeactivated(true)) return;

        ApplyDeactivation();
        ActCorrect(0.05f);
    }

    /// <summary>
    /// Inputs are restored while deactivating, before the workers and the action choice are
    /// cleared. The resource pool GUI is then refreshed for this building.
    /// </summary>
    public void ApplyDeactivation()
    {
        DeactivateAndRestoreInputResources();
        RemoveAllWorkers(false);
        _weWantThisActivated = false;
        UpdateActivationFeedback();
        ActionChoice.ClearAction();
        Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this, checkCameraFocus: false);
    }

    protected void NoActivationFeedback()
    {
        ShowFeedbackCannotActivate(WorkAction.Use, true, true, true, false, true);
    }

    /// <summary>
    /// Shows only the first matching warning, in the order listed, and then always plays the error
    /// feedback.
    /// </summary>
    protected void ShowFeedbackCannotActivate(WorkAction workAction, bool checkAllPipsBlocked = false, bool checkProdBlocked = false, bool checkWorkers = false, bool checkAction = false, bool checkMissingResources = false)
    {

        if (checkProdBlocked && blockedProduction)
        {
            feedback.Warn_BlockProduction();
        }
        else if (checkAllPipsBlocked && allPipsBlocked)
        {
            feedback.Warn_AllPipsBlocked();
        }
        else if (checkMissingResources && RequiresInputResources() && (!HasEnoughResourcesForProduction(true)))
        {
            // the missing resources were already reported above
        }
        else if (checkWorkers && NeedsWorkers() && !CheckWorkersAreAvailable(workAction))
        {
            EH.I.Pop_NoWorker(workAction, this, 1);
        }
        else if (checkAction && ((!CheckWorkersAreAvailable(workAction))) && (workAction == WorkAction.Growth))
        {
            feedback.Warn_MissingGrowth();
        }
        ActError();
    }

    /// <summary>
    /// The wrapper decides between reserving and spending for this action. The callback pays each
    /// resource with reserveToo set.
    /// </summary>
    public void PayResources(WorkAction workAction, List<Resource> resources)
    {
        ReserveOrSpendForAction(workAction, resources, 
            action: () =>
            {
                for (int i = 0; i < resources.Count; i++)
                {
                    var res = resources[i];
                    PayResource(res, true);
                }
            });
    }

    void PayResource(Resource res, bool reserveToo = false)
    {
        // With the cost cheat, the resource is added first, so spending it leaves the pool
        // unchanged.
        if (TConfig.I.CheatNoBuildingCosts)
        {
            Game.I.resourcesHandler.AddCheatResource(res);
        }
        feedback.SpendResource(0, res, reserveToo);
    }

    /// <summary>
    /// Gaining and restoring take the same path: unreserve or restore for the action, then send
    /// each resource back to the pool.
    /// </summary>
    public void GainResources(WorkAction workAction, List<Resource> resources)
    {
        UnreserveOrRestoreForAction(workAction,
            action: () =>
            {
                for (int i = 0; i < resources.Count; i++)
                {
                    var res = resources[i];
                    RestoreResource(res);
                }
            });
    }

    public void RestoreResources(WorkAction workAction, List<Resource> resources)
    {
        UnreserveOrRestoreForAction(workAction,
            action: ()=>{
                for (int i = 0; i < resources.Count; i++)
                {
                    var res = resources[i];
                    RestoreResource(res);
                }
            });
    }

    public void RestoreResource(Resource res)
    {
        if (TConfig.I.CheatNoBuildingCosts)
        {
            Game.I.resourcesHandler.AddCheatResource(res);
        }
        // The resource is set to its maximum before it is sent from the building's spawn pivot to
        // the pool.
        res.SetToMaximum();
        Game.I.floatingManager.SendResourceToPool(feedback.resourcesSpawnPivotTR, res);
    }

    public void ActivateLivingFXs(bool choice)
    {
        if (smokeFX != null)
        {
            if (choice)
            {
                smokeFX.Play();
            }
            else
            {                
                smokeFX.Stop();
            }
        }
    }

    /// <summary>
    /// The active effect plays only once the building is built. Global refreshes are skipped while
    /// refreshing is disabled or a game is loading.
    /// </summary>
    public void Activate()
    {
        _weWantThisActivated = true;
        activated = true;
        feedback.RefreshProduction();

        if (activeFXGo != null)
        {
            if (IsBuilt)
            {
                activeFXGo.GetComponent<SpecialFX>().Play();
            }
        }

        if (Game.I.buildingsHandler.EnableRefreshing && (!Game.I.IsCurrentlyLoading))
        {
            Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this, checkCameraFocus: false);
            Game.I.buildingsHandler.RefreshAllBuildingsOutputs();
            Game.I.buildingsHandler.HandleBuildingStatusChange(false, false, false);
        }

        // Dwellings never get the smoke effect, in Activate or in Deactivate.
        if (!(this is BuildingDwelling))
        {
            ActivateLivingFXs(true);
        }
    }

    protected void Deactivate()
    {
        activated = false;
        feedback.RefreshProduction();

        if (activeFXGo != null)
        {
            activeFXGo.GetComponent<SpecialFX>().Stop();
        }

        // Unlike Activate, this also skips refreshes during any pass-turn time.
        if (Game.I.buildingsHandler.EnableRefreshing && (!Game.I.IsCurrentlyLoading) && !Game.I.IsAnyPassTurnTime())
        {
            Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this, checkCameraFocus: false);
            Game.I.buildingsHandler.RefreshAllBuildingsOutputs();
            Game.I.buildingsHandler.HandleBuildingStatusChange(false, false, false);
        }

        if (!(this is BuildingDwelling))
        {
            ActivateLivingFXs(false);
        }
    }

    public void SetActivated(bool choice)
    {
        if (choice)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }
    }

    public bool IsBeingHovered()
    {
        return _hovered;
    }

    /// <summary>
    /// Hovering clears the per-turn flags and the temporary auto-removed icon. OnHover runs after a
    /// one-second delay, and StopHover cancels it.
    /// </summary>
    public void Enter()
    {
        _wePreferredItActivatedThisTurn = false;
        _notifyJustBuilt = false;
        _weAutoRemovedWorker = false;
        TemporaryStateIcon = null;

        _hovered = true;
        feedback.Enter();
        HighlightRelatedCreatures(true);
        calledHover = false;
        Delay(1f, OnHover);
    }

    protected virtual void HighlightRelatedCreatures(bool choice)
    {
        HiglightFor(choice, "work", workerPips);
    }

    protected void HiglightFor<T>(bool choice, string icon, List<T> creatures) where T : Creature
    {
        for (int i = 0; i < creatures.Count; i++)
        {
            T creature = creatures[i];

            // Icons and hover info show only for creatures standing on other terrain than this
            // building's.
            if (choice && (creature.CurrentTerrainBelow != terrain))
            {
                creature.ShowIcon(icon);
                creature.ShowHoverInfo();
            }
            else
            {
                creature.HideIcon(icon);
            }
        }
    }

    public virtual void Exit()
    {
        _hovered = false;
        feedback.Exit();
        infoUI.Hide();
        StopHover();
    }

    public virtual void OnHover()
    {
        // Guards against the delayed call firing after the building's game object is gone.
        if (ObjectUtils.IsNull(gameObject))
        {
            return;
        }

        calledHover = true;
        if (!Game.I.tutorialController.IsEnabled())
        {
            definition.ShowTraitsOnMap(terrain);
        }
    }

    protected virtual void StopHover()
    {
        HighlightRelatedCreatures(false);
        StopDelay(OnHover);

        if (calledHover)
        {
            calledHover = false;
        }
    }

    public void ShowInfo(bool choice)
    {
        infoUI.Show(choice);
    }

    public void CheckShowInfo()
    {
        infoUI.CheckWholeShow(true);
    }

    public void Jumps(float period, float wave_period, float xMagnitude, float yMagnitude)
    {
        feedback.buildingSpriteFeedback.Jumps(period, wave_period, xMagnitude, yMagnitude);
    }

    public void Tremble(float period, float wave_period, float xMagnitude, float yMagnitude)
    {
        // Adds a controller vibration to the visual tremble.
        StaticInput.TriggerVibrationExtended(5,5,5,5);
        feedback.buildingSpriteFeedback.Tremble(period, wave_period, xMagnitude, yMagnitude);
    }

    public void PulseFocus()
    {
        PulseInfo(true);
        Pulse(PulseType.Neutral);
        CameraZoomer.I.MoveTo(transform.position, true);
    }

    public override void Pulse(PulseType pulseType = PulseType.Neutral)
    {
        feedback.buildingSpriteFeedback.Pulse(pulseType);
    }

    public void PulseInfo()
    {
        PulseInfo(true);
    }

    /// <summary>
    /// Cancelling first restarts the two-second timer, so repeated pulses keep the info shown until
    /// the last one expires.
    /// </summary>
    void PulseInfo(bool tempInfo)
    {
        CancelInvoke(PulseInfoReset);
        Invoke(PulseInfoReset, 2.0f);
        if (tempInfo)
        {
            infoUI.ShowTemporaryInfo(false);
        }
    }
}
