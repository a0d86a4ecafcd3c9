/*
 * Handles a building's production bookkeeping. It reserves the resources an action will spend or
 * gain in SpendingResLists and GainingResLists, takes input resources and occupies creatures,
 * animates workers before committing results, and chooses which production exchange is active.
 * Calls come in pairs: SpendInputResources is undone by RestoreInputResources, and
 * CheckReservingProduction by CheckRestoringProduction. Exchange switching shares
 * currentExchangeId, prevExchangeId and prevProdStage, so a building returning to an earlier
 * exchange can resume its stage. WaitForActionReadyAndCommit ends in CommitResLists_SendPopups
 * unless the caller defers it.
 */
using GameDataEditor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cat;
using UnityEngine;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
    /// <summary>
    /// Records one WorkResList per action in SpendingResLists, then asks the resources handler to
    /// reserve each resource. The list object passed in is stored as is, not copied.
    /// </summary>
    public void ReserveSpending(WorkAction action, List<Resource> resources)
    {
        bool exists = false;
        for (int i = 0; i < SpendingResLists.Count; i++)
        {
            if (SpendingResLists[i].WorkAction == action)
            {
                exists = true;
                break;
            }
        }

        if (exists) return; //Ignore re-reserve for same action.

        SpendingResLists.Add(new WorkResList { WorkAction = action, Resources = resources });

        //Reserve A new value
        for (int i = 0; i < resources.Count; i++)
        {
            Resource r = resources[i];
            // A failed reservation is only logged. The entry stays in SpendingResLists and the
            // loop goes on with the remaining resources.
            if (!Game.I.resourcesHandler.Reserve(r))
            {
                Cat.Debug.LogError($"ERROR: could not reserve resource {r} in {name} but we should have!", gameObject);
            }
        }
        // The pool GUI is refreshed once, after every reservation is done, without showing it.
        Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this, show: false);
    }

    /// <summary>
    /// Gaining counterpart of ReserveSpending. It adds each resource to the pool right away, so
    /// gains are counted before production commits. CanRemoveCurrentActionBasedOnSpending later
    /// checks that these amounts are still held.
    /// </summary>
    public void ReserveGaining(WorkAction action, List<Resource> resources)
    {
        bool exists = false;
        for (int i = 0; i < GainingResLists.Count; i++)
        {
            if (GainingResLists[i].WorkAction == action)
            {
                exists = true;
                break;
            }
        }

        // Unlike ReserveSpending, a second reservation for the same action is logged as an error.
        // Either way nothing is added twice.
        if (exists)
        {
            UnityEngine.Debug.LogError($"Trying to reserve gain for action already added: {action.ToString()}. Skipping.");
            return;
        }

        GainingResLists.Add(new WorkResList { WorkAction = action, Resources = resources });

        for (int i = 0; i < resources.Count; i++)
        {
            Resource r = resources[i];
            Game.I.resourcesHandler.Add(r);
        }

        Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this, show: false);
    }

    /// <summary>
    /// With spendOnCommit on, only a spending reservation is recorded under _action and the
    /// callback is never run. With it off, the callback runs at once and nothing is recorded, so
    /// the callback must do the spending itself.
    /// </summary>
    public void ReserveOrSpendForAction(WorkAction _action, List<Resource> resources, Action action)
    {
        if (GConfig.I.spendOnCommit)
        {
            ReserveSpending(_action, resources);
        }
        else
        {
            action();
        }
    }

    private void SpendInputResources()
    {
        if (!ShouldConsumeInputResources()) return;
        if (!RequiresInputResources()) return;

        // This holds the same array reference as inputResources. Both the closure and the loop
        // below read through it.
        Resource[] inputSnapshot = inputResources;

        // The per-index feedback spending runs only when spendOnCommit is off.
        // RestoreInputResources mirrors this choice with UnreserveSpending or
        // RestoreInputResource.
        ReserveOrSpendForAction(WorkAction.Use, inputSnapshot.ToList(), () => {
            for (int k = 0; k < inputSnapshot.Length; k++) {
                feedback.SpendResource(k, inputSnapshot[k]);
            }
        });

		for (int k = 0; k < inputSnapshot.Length; k++) {
			Resource res = inputSnapshot[k];

			// SetToMaximum runs on every input in both spending modes, before the creature and
			// machine handling.
			res.SetToMaximum();
            if (!res.type.IsInformational) {
                // Creature inputs are searched within range only for hunting buildings. If several
                // inputs are creatures or machines, InputCreature ends up as the last one
                // assigned.
                if (res.IsCreature()) {
                    InputCreature = OccupyCreature(res.GetRelatedCreatureDefinition(), definition.IsHuntingBuilding);
                }

                // For a machine input, the first worker pip is sent to drag the first free
                // creature of that definition to the building. The creature is marked occupied
                // before the drag coroutine starts.
                if (res.IsMachine()) {
                    CreatureDefinition cDef = res.GetRelatedCreatureDefinition();

                    Worker workerPip = workerPips.First();
                    Creature creature = Game.I.creaturesHandler.GetCreaturesOfDefinition(cDef).FirstOrDefault(x => x.Free);

                    creature.SetOccupied(WorkAction.Use);

                    InputCreature = creature;

                    StartCoroutine(DragCreatureHere(workerPip, creature, WorkAction.Use));
                }
            }
        }
    }

    /// <summary>
    /// Used only when the first input is a terrain trait. It picks the first neighbour, found by
    /// the affinity trait's grid type, that has that trait. selectedWorkTerrain is null if none
    /// matches or the match is not a MapTerrain.
    /// </summary>
    private void RetrieveWorkTerrain()
    {
        if (!inputResources.HasElements() || !inputResources[0].IsTerrainTrait()) return;

        Resource res = inputResources[0];

        AffinityTerrain_BuildingTrait affinityTerrainTrait = GetAffinityTerrainTrait();
        ITerrainSelectable t = Game.I.mapController.GetNeighboursForTraits(Terrain, affinityTerrainTrait.conditionGridType).FirstOrDefault(x => x.HasTrait(res.type.TraitDef as TerrainTrait));
        selectedWorkTerrain = t as MapTerrain;
    }

    /// <summary>
    /// Builds one movement course for the dragger: walk to the dragged creature, idle, start
    /// dragging, carry it to a drop point, then stop dragging. The coroutine finishes when the
    /// course ends.
    /// </summary>
    public IEnumerator DragCreatureHere(Creature dragger, Creature dragged, WorkAction workAction)
    {
        List<MovementBehaviour> course = new List<MovementBehaviour>();

        TravelTowardsTransformMovement travelTowardsTransform = dragger.AddNewMovementToCourse<TravelTowardsTransformMovement>(course, 0);
        travelTowardsTransform.targetTransform = dragged.transform;
        dragger.AddNewMovementToCourse<IdleMovement>(course, 0.5f);
        dragger.AddNewMovementToCourse<CustomActionMovement>(course, 0.5f).customAction = () => {
            dragger.StartDragging(dragged);
        };
        var dropMovement = dragger.AddNewMovementToCourse<TravelToPointMovement>(course, 0);
		dropMovement.animChoice = AnimChoice.Transport;

        // The default drop point is the wait-front position at index 0. Burying and imprisoning
        // may replace it below.
        dropMovement.worldPos = GetWaitFrontPosition(0);

        if (workAction == WorkAction.CorpseBury || workAction == WorkAction.Imprison) {
            // For burying or imprisoning with inner pivots defined, the drop point becomes the
            // pivot of an inner slot this building occupies.
            if (definition.InnerGraphicsPivots.HasElements() && definition.InnerGraphicsPivots.Length != 0) {
                int slot = OccupyPosSlot(OccupySlotType.Inner);
                if(slot >= definition.InnerGraphicsPivots.Length) {
					slot = definition.InnerGraphicsPivots.Length - 1; //should never happen, especially with the sarco, but in case some upgrades make different pivots. In that case, we could choose the index smarter but we assume that the graphical designer has made the arraz from top to down anyways.
				}
				// Pivots are pixel offsets from the building, so they are converted to world units
				// and added to the building's position.
				Vector3 worldPos = transform.position + (Vector3)ViewGrid.PixelToWorld(definition.InnerGraphicsPivots[slot]);

				dropMovement.worldPos = worldPos;
			}
        }

		// Dragging stops only after the drop movement, so the creature is released at the chosen
		// position.
		dragger.AddNewMovementToCourse<CustomActionMovement>(course, 0.5f).customAction = () => {
            dragger.StopDragging(dragged);
        };
        dragger.PerformCourse(course);

        // Polls once per frame until the course is done, so callers can yield on this coroutine to
        // wait for the drag.
        while (dragger.IsInMiddleOfCourse)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Reserves the outputs as Use gains only for non-dwellings that will produce next turn. ToList
    /// gives the reservation its own list, separate from the outputResources array. Calling it
    /// twice before unreserving logs the duplicate error from ReserveGaining.
    /// </summary>
    public void CheckReservingProduction()
    {
        if (!WillProduceNextTurn() || definition.IsDwelling()) return;

        List<Resource> resources = outputResources.ToList();
        ReserveGaining(WorkAction.Use, resources);
    }

    /// <summary>
    /// Task completion is checked for every building, dwellings included. The Use gain is
    /// unreserved only for non-dwellings that reach their maximum production stage next turn.
    /// </summary>
    void CheckRestoringProduction()
    {
        CheckTaskCompletion(false, actionBuildingDef);

        if (definition.IsDwelling()) return;

        if (!WillReachMaxProductionStageNextTurn()) return;
        UnreserveGaining(WorkAction.Use);
    }

    /// <summary>
    /// Picks the creature to occupy. Candidates are the usable creatures of cDef. With getInRange,
    /// they are limited to those whose home terrain lies within walking distance of this building's
    /// cell, using the range of the first Depleting affinity trait. If there is no such trait, the
    /// error is logged and the list stays unfiltered.
    /// </summary>
    bool CanOccupyCreature(CreatureDefinition cDef, bool getInRange, out Creature foundCreature)
    {
        List<Creature> nonOccupiedCreatures = Game.I.creaturesHandler.GetUsableCreatures(cDef);

        if (getInRange) 
        {
            ParameterizedTrait depletionTrait = null;
            List <ParameterizedTrait> traits = GatherAllBuildingTraits();
            for (int i = 0; i < traits.Count; i++) 
            {
                ParameterizedTrait trait = traits[i];
                AffinityTerrain_BuildingTrait ATBTrait = trait.trait as AffinityTerrain_BuildingTrait;
                if (ATBTrait != null)
                {
                    if (ATBTrait.effectChoice == AffinityEffectChoice.Depleting)
                    {
                        depletionTrait = trait;
                        break;
                    }
                }
            }

            if (depletionTrait != null)
            {
                AffinityTerrain_BuildingTrait depletionAffinity = depletionTrait.trait as AffinityTerrain_BuildingTrait;
                nonOccupiedCreatures = nonOccupiedCreatures.LWhere(c =>
                    Game.I.grid.WalkDistanceIn(terrain.cell, c.CurrentHomeTerrain.cell, depletionAffinity.Range,
                        norm1optimization: true, Grid.TRAITS_WORK_ON_WATER));
            }
            else
            {
                UnityEngine.Debug.LogError($"We require wild but there was no depletion trait in {name}");
            }
        }

        // No candidates left means nothing is chosen and the method returns false.
        if(nonOccupiedCreatures.Count == 0)
        {
            foundCreature = null;
            return false;
        }

        // Creatures are preferred if their home dwelling or home terrain has more than one free
        // creature, so taking one still leaves another free. A home with 3 free creatures
        // qualifies; a home with exactly 1 does not.
        IEnumerable<Creature> prefCreatures = nonOccupiedCreatures.Where(x =>
        {
            BuildingDwelling _homeBuilding = x.homeBuilding;
            if(_homeBuilding != null)
                return _homeBuilding.DwellingCreatures.Count(c => c._isFree) > 1;

            MapTerrain _homeTerrain = x.homeTerrain;
            return _homeTerrain != null && _homeTerrain.CurrentSpawnedCreatures.Count(d => d._isFree) > 1;
        });
        // The nearest preferred creature wins, measured in 2D from this building. If none is
        // preferred, the nearest candidate overall is used.
        if (prefCreatures.Count() > 0)
        {
            foundCreature = prefCreatures.MinBy((Creature x) => Vector2.Distance(this.transform.position, x.transform.position));
        }
        else
        {
            foundCreature = nonOccupiedCreatures.MinBy((Creature x) => Vector2.Distance(this.transform.position, x.transform.position));
        }

        return foundCreature;
    }

    /// <summary>
    /// Applies only when the first input is a creature. If no creature can be occupied, the
    /// assignment is removed automatically. Otherwise OccupyCreature runs its own search again.
    /// </summary>
    public void RefreshOccupiedCreature()
    {
        if(!inputResources[0].IsCreature())
            return;

        Resource foundResource = inputResources[0];
        CreatureDefinition cDef = foundResource.GetRelatedCreatureDefinition();
        Creature _;
        if(!CanOccupyCreature(cDef, definition.IsHuntingBuilding, out _)) {
            AutoRemoveAssignment(false);
            return;
		}

        InputCreature = OccupyCreature(cDef, definition.IsHuntingBuilding);
    }

    /// <summary>
    /// While a save is loading, the InputCreature already restored is reused instead of searching.
    /// Otherwise the creature comes from CanOccupyCreature. A null return means nothing was
    /// occupied.
    /// </summary>
    private Creature OccupyCreature(CreatureDefinition cDef, bool inRange)
    {
        Creature foundCreature;
        if (Game.I.SaveGameData.CurrentlyLoading)
        {
            foundCreature = InputCreature;
            if(foundCreature == null)
            {
                UnityEngine.Debug.LogError($"Could not restore input creature to building {name}", gameObject);
                return null;
            }
        }
        else
        {
            if (!CanOccupyCreature(cDef, inRange, out Creature _foundCreature))
            {
                if (cDef)
                    UnityEngine.Debug.LogError("Could not find Input creature with cDef "+(cDef != null ? cDef.name : "NULL"));
                return null;
            }
            foundCreature = _foundCreature;
        }


        Game.I.creaturesHandler.OccupyCreature(foundCreature, WorkAction.Use);
        // Creatures not found by range walk to a point 0.35 units below the building; the left
        // term adds nothing.
        if(!inRange)
            foundCreature.Do_TravelToPoint(transform.position + Vector3.left * 0f + Vector3.down * 0.35f, keepFollow:false);

        Game.I.CreaturesResourcesHandler.UpdateResourceValues();

        // With this elder trait, each occupation appends an Execution entry of 5 dead-serenity
        // gems. FreeCreature removes entries of that gem type.
        if(Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.MalusOnAnimalDeath))
        {
            Resource convertedResource = new Resource(Creature.deadSerenityGem.type, 5);
            SpecialElderGeneratedResources.Add(new WorkResList { WorkAction = WorkAction.Execution, Resources = new List<Resource> { convertedResource } });
        }
            
        return foundCreature;
    }

    /// <summary>
    /// Clears the night-kill mark on c, frees InputCreature through the handler, refreshes creature
    /// resource values, and sends c on a new free course. With the elder trait, it removes the
    /// special entries whose first resource has the dead-serenity gem type ID.
    /// </summary>
    public void FreeCreature(Creature c)
    {
        c.MarkForKillingAtNight(false);
        Game.I.creaturesHandler.FreeCreature(InputCreature);
        Game.I.CreaturesResourcesHandler.UpdateResourceValues();
        c.PerformNewFreeCourse(freeWanderingOnPopup: false);

        if(Game.I.elderDefinitionHandler.HasCustomTrait(CustomElderTraitTag.MalusOnAnimalDeath))
        {
            SpecialElderGeneratedResources.RemoveWhere(x => x.Resources[0].type.ID == Creature.deadSerenityGem.type.ID);
        }
    }

    /// <summary>
    /// Inputs are restored before the production check and before Deactivate, so the building is
    /// still active while its resources come back.
    /// </summary>
    protected void DeactivateAndRestoreInputResources()
    {
        RestoreInputResources();
        CheckRestoringProduction();
        Deactivate();
    }
    /// <summary>
    /// Undoes SpendInputResources behind the same two guards. It frees and clears the input
    /// creature, then either drops the Use spending reservation or restores each input through
    /// feedback by index, matching the mode used when spending.
    /// </summary>
    private void RestoreInputResources()
    {
        if (!ShouldConsumeInputResources()) return;

        if (!RequiresInputResources()) return;

        Resource[] inputSnapshot = inputResources;

        if(InputCreature != null)
        {
            FreeCreature(InputCreature);
            InputCreature = null;
        }

        if (GConfig.I.spendOnCommit)
        {
            UnreserveSpending(WorkAction.Use);
        }
        else
        {
            for (int i = 0; i < inputSnapshot.Length; i++)
            {
                Resource res = inputSnapshot[i];
                feedback.RestoreInputResource(i, res);
            }
        }
    }

    public bool IsAnimatingWork { get; set; }

    /// <summary>
    /// True as soon as any worker pip is still reaching its target. An empty worker list gives
    /// false.
    /// </summary>
    public bool AreWorkersReachingBuilding
    {
        get
        {
            if (workerPips.Count == 0) return false;

            bool result = false;
            for(int i = 0; i < workerPips.Count; i++)
            {
                if(workerPips[i].IsReachingTarget)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
    }


    /// <summary>
    /// This is a generic and universal call for workers, as well as buildings, that do something by changing a state 
    /// in a production type building or moving around the map.
    /// </summary>
    public IEnumerator WaitForActionReadyAndCommit(bool triggerResourcesLater = false, bool skipSetAnimatingWork = false)
    {
        // Animation runs only for buildings with workers. It waits one frame, waits until no
        // worker is still arriving, then adds a random cosmetic delay between 0 and WorkTimeMax.
        // That delay is skipped in fast pass-turn mode.
        if (HasWorkers())
        {
            if(!skipSetAnimatingWork)
                IsAnimatingWork = true;

			if (VERBOSE_ANIM)UnityEngine.Debug.Log("AreWorkersReachingBuilding");
            yield return null; //give the frame for the first checks

            while (AreWorkersReachingBuilding)
            {
                yield return null;
            }

            float waitTime = 0;
            float startTime = CRandom.I.FloatCosmetic(waitTime, Game.I.passTurnController.WorkTimeMax);

            if (VERBOSE_ANIM)
                UnityEngine.Debug.Log("startTime: " + startTime);

            if (!TConfig.I.FastPassTurn_PassTurnSpeed)
                yield return new WaitForSeconds(startTime);

            // Both flags need the Use action. If the first and the maximum stage are both reached,
            // the first-action branch wins because it is tested first.
            bool isTriggerFirstAction = ActionChoice.action == WorkAction.Use && HasReachedFirstProductionStage();
            bool isSwitchAndWaitForEnd = ActionChoice.action == WorkAction.Use && HasReachedMaxProductionStage();
            if (isTriggerFirstAction)
            {
                if (VERBOSE_ANIM)
                    UnityEngine.Debug.LogError("TriggerFirstAction " + name);
                // Workers are handled one after another. A missing pip or a missing
                // WorkAtBuildingMovement is logged and skipped, not treated as fatal.
                for (int i = 0; i < workerPips.Count; i++)
                {
                    Worker w = workerPips[i];
                    if(w == null)
                    {
                        UnityEngine.Debug.LogError("We have a NULL Working Pip! Must skip this. " + name, gameObject);
                        continue;
                    }
                    WorkAtBuildingMovement movement = w.GetComponentInChildren<WorkAtBuildingMovement>();
                    if(movement == null)
                    {
                        UnityEngine.Debug.LogError("We have a NULL Working movement! Must skip this. " + name, gameObject);
                        continue;
					}
                    yield return movement.TriggerFirstAction();
                }
            }
            else if (isSwitchAndWaitForEnd)
            {
                if (VERBOSE_ANIM)
                    UnityEngine.Debug.LogError("SwitchAndWaitForEnd " + name);
                for (int i = 0; i < workerPips.Count; i++)
                {
                    Worker w = workerPips[i];
					if (w == null) {
						UnityEngine.Debug.LogError("We have a NULL Working Pip! Must skip this. " + name, gameObject);
						continue;
					}
					WorkAtBuildingMovement movement = w.GetComponentInChildren<WorkAtBuildingMovement>();
					if (movement == null) {
						UnityEngine.Debug.LogError("We have a NULL Working movement! Must skip this. " + name, gameObject);
						continue;
					}
					yield return movement.SwitchAndWaitForEnd();
                }
            }
            else
            {
                if (VERBOSE_ANIM)
                    UnityEngine.Debug.Log("TriggerContinue " + name);
                for (int i = 0; i < workerPips.Count; i++)
                {
                    Worker w = workerPips[i];
					if (w == null) {
						UnityEngine.Debug.LogError("We have a NULL Working Pip! Must skip this. " + name, gameObject);
						continue;
					}
					WorkAtBuildingMovement movement = w.GetComponentInChildren<WorkAtBuildingMovement>();
					if (movement == null) {
						UnityEngine.Debug.LogWarning("We have a NULL Working movement! Must skip this. " + name, gameObject);
						continue;
					}
					yield return movement.TriggerContinue();
                }
            }
        }

        // Results are committed whether or not there were workers to animate.
        // triggerResourcesLater leaves the commit to the caller.
        if (!triggerResourcesLater)
        {
            CommitResLists_SendPopups();
        }
    }

    /// <summary>
    /// Only clears each worker's free-course state. Unlike StopWorkAnimation, it leaves
    /// IsAnimatingWork and ActionChoice as they are.
    /// </summary>
    public void ForceStopWorkAnimations()
    {
        for (int i = 0; i < workerPips.Count; i++)
        {
            workerPips[i].ClearFreeCourseState();
        }
    }

    /// <summary>
    /// Ends the work animation: the flag is cleared, the action is dropped unless it is parametric,
    /// and every worker starts a new free course.
    /// </summary>
    public void StopWorkAnimation()
    {
        IsAnimatingWork = false;
        if (!ActionChoice.HasParametricAction()) ActionChoice.ClearAction();
        for (int i = 0; i < workerPips.Count; i++)
        {
            workerPips[i].PerformNewFreeCourse();
        }
    }

    //Use special command such as in church building because of special state
    public void ForceProductionExchange(int exchangeId, int forcedStages = 0)
    {
        // Applied as a multi-switch, so the stage is restored if this equals prevExchangeId,
        // otherwise reset to 0. A positive forcedStages overrides both.
        currentExchangeId = exchangeId;
        ApplyCurrentProductionExchange(fromMultiSwitch: true, forcedStages: forcedStages);
    }

    /*Set to first correct level*/
    public void InitialiseCorrectProductionExchange(bool resetToZero = false)
    {
        // With a single exchange, it is applied without a multi-switch, so the current stage is
        // kept. Otherwise the current exchange is kept if it is payable now, or the next payable
        // one is searched for.
        if(resetToZero)
            currentExchangeId = 0;
        if (definition.NAvailableResourceExchanges == 1)
        {
            currentExchangeId = 0;
            ApplyCurrentProductionExchange(false, 0);
            return;
        }
        AdvanceToNextAvailableProductionExchange(true, true);
    }

    public void AdvanceToNextAvailableProductionExchange(bool checkCurrentToo = false, bool checkResourcesNow = false, int direction = +1)
    {
        // The previous exchange and stage are saved only when some progress exists, so switching
        // from stage 0 keeps the progress saved earlier.
        if (CurrentProductionStage != 0)
        {
            prevProdStage = CurrentProductionStage;
            prevExchangeId = currentExchangeId;
        }
        startExchangeId = currentExchangeId;

        if (checkCurrentToo && IsProductionExchangeOK(currentExchangeId, checkResourcesNow))
        {
            ApplyCurrentProductionExchange(true);
            return;
        }

        // Steps currentExchangeId in direction within 0 to N-1 until a usable exchange is found or
        // the search comes back to the start. If the start is never met again, the 100th step
        // throws instead of looping forever.
        int safeCount = 100;
        do
        {
            IntHelper.Loop(ref currentExchangeId, direction, 0, definition.NAvailableResourceExchanges - 1);
            if(currentExchangeId == startExchangeId) break;

            safeCount--;
            if (safeCount == 0)
                throw new Exception("BROKEN SAFE COUNT PRODUCTION EXCHANGE!");

        } while (!IsProductionExchangeOK(currentExchangeId, checkResourcesNow));

        
        // Back at the start with checkResourcesNow: if the start exchange is not payable even
        // ignoring current stock, a second pass ignoring stock is made. Its result is applied only
        // if it differs from the start. Otherwise the building stays on the start exchange without
        // reapplying it.
        if (currentExchangeId == startExchangeId)
        {
            if (checkResourcesNow)
            {
                if(!IsProductionExchangeOK(currentExchangeId, false))
                {
                    do
                    {
                        IntHelper.Loop(ref currentExchangeId, direction, 0, definition.NAvailableResourceExchanges - 1);

                    } while (currentExchangeId != startExchangeId && !IsProductionExchangeOK(currentExchangeId, false));
                }

                if(currentExchangeId != startExchangeId)
                {
					ApplyCurrentProductionExchange(true);
					return;
				}
            }
            else
            {
                currentExchangeId = startExchangeId;
            }
        }
        else
        {
            // A different usable exchange was found in the first pass, so it is applied as a
            // multi-switch.
            ApplyCurrentProductionExchange(true);
        }
    }

    /// <summary>
    /// A dwelling needs at least one input in the exchange that its race can eat; with no race it
    /// fails. Then the definition decides whether the inputs can be paid, now or in principle,
    /// depending on checkResourcesNow.
    /// </summary>
    public bool IsProductionExchangeOK(int exchangeId, bool checkResourcesNow)
    {
        if (definition.IsDwelling())
        {
            BuildingDwelling dwelling = this as BuildingDwelling;

            bool foundEdibleInput = false;
            foreach (var resExchange in definition.InputResources(exchangeId, false))
            {
                if (dwelling.DwellingRace != null && dwelling.DwellingRace.CanEat(resExchange.type))
                {
                    foundEdibleInput = true;
                    break;
                }
            }

            if (!foundEdibleInput)
                return false;
        }

        return definition.CanWePayInputs(exchangeId, checkResourcesNow, buildingTarget: this);
    }

    private void ApplyCurrentProductionExchange(bool fromMultiSwitch = false, int forcedStages = 0)
    {
        if (fromMultiSwitch)
        {
            // Example: with prevExchangeId 1 and prevProdStage 2, switching back to exchange 1
            // resumes stage 2, while switching to exchange 3 starts at 0.
            CurrentProductionStage = currentExchangeId == prevExchangeId ? prevProdStage : 0;
            if(forcedStages > 0)
                CurrentProductionStage = forcedStages;
        }

        if (currentExchangeId > 0)
        {
            Game.I.buildingsHandler.SetAnExchangeWasSeen();
        }

        // Inputs and outputs are rebuilt before the popup refresh, so the popup shows the new
        // exchange.
        InitialiseInOutResources();
        UpdateOutputResources();
        feedback.RefreshDynamicProductionPopUp();
    }

    public bool HasTag(TraitDefinition _tagTrait) { return HasTrait(_tagTrait); }
    public void AddTag(TraitDefinition tagTrait) 
    {
        AddDynamicTrait(tagTrait.DefaultParameterized);
    }

    public void AddTag(TraitDefinition tagTrait, int level, GameElementDefinition gedTarget,
        GameElementDefinition gedCondition, LabelDefinition labelDef = null) {
        ParameterizedTrait paramTrait = new ParameterizedTrait(tagTrait, level, gedTarget, gedCondition, labelDef);
        AddDynamicTrait(paramTrait);
    }

    public string OwnName(bool forceNoColor = false)
    {
        return definition.GetPrettyName(false);
    }

    /// <summary>
    /// Traits match by ID. Definition traits are checked first unless checkDynamicTraitsOnly is
    /// set; dynamic traits are checked in all cases.
    /// </summary>
    public bool HasTrait(TraitDefinition trait, bool checkDynamicTraitsOnly = false)
    {
        if(!checkDynamicTraitsOnly)
        {
            for (int i = 0; i < definition.AllTraits.r.Count; i++)
            {
                if (definition.AllTraits.r[i].trait.ID == trait.ID)
                {
                    return true;
                }
            }
        }


        for (int i = 0; i < DynamicTraits.Pairs.Count; i++)
        {
            if(DynamicTraits.Pairs[i].ptr.trait.ID == trait.ID)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasOutputResource(ResourceType resourceType)
    {
        for (int i = 0; i < outputResources.Length; i++)
        {
            if (outputResources[i].type == resourceType)
                return true;
        }

        return false;
    }

    /// <summary>
    /// A machine-type building that already has a machine cannot advance, nor can a self-depleting
    /// one with a cap of 0. Otherwise it needs outputs, activation or first-turn production, the
    /// built state and no block, and then it must be able to produce some output.
    /// </summary>
    public virtual bool CanAdvanceProduction()
    {
        if (IsOfProductionType(ProductionType.Machines) && HasMachine())
            return false;

        if(definition.IsSelfDepleting && saveData.Cap == 0)
        {
            return false;
        }

        if (HasOutputResources() && (Activated || ShouldWeProduceAtFirstTurn()) && IsBuilt && !blockedProduction)
        {
            return CanActuallyProduceSomeOutput(true, false);
        }

        return false;
    }

    public bool IsBuilt { get { return IsState(BuildingState.Built); } }
    public bool IsWip { get { return IsState(BuildingState.WIP); } }

    /// <summary>
    /// Built buildings count unless their self-depletion cap is exhausted or they are dwellings
    /// with no dwellers.
    /// </summary>
    public bool MayProduceForSelectionFilter
    {
        get
        {
            if (!IsBuilt) return false;
            if (definition.IsSelfDepleting && HasDepletedCap) return false;
            if (definition.IsDwelling() && (this as BuildingDwelling).NDwellers == 0) return false;

            return true;
        }
    }

    public bool ShouldWeProduceAtFirstTurn()
    {
        return Config.ADD_RESOURCES_AT_FIRST_TURN && Game.I.ThisIsFirstTurnAtGathering();
    }

    public bool Activated { get { return activated; } }
    public bool Deactivated { get { return !activated; } }

    /// <summary>
    /// There are 2 reasons why you cannot be removed as an action
    /// a) You might still be making production
    /// b) You might be spending more and being a bit in debt.
    /// </summary>
    public bool CanBeDeactivated(bool pop)
    {
        //Reason b)
        if (!CanRemoveCurrentActionBasedOnSpending(pop)) return false;

        //Reason a)
        if (!WillProduceNextTurn()) return true;

        // When the building will produce next turn, only a life dwelling with food separated from
        // buildings refuses deactivation. Every other case reaching here returns true.
        if (GConfig.I.foodSeparatedFromBuildings && definition.IsLifeDwelling()) {
            return false;
        }
        if (definition.IsDwelling())
        {
            return true;
        }

        return true; //there are some cases where it is ok
    }

    /// <summary>
    /// For each reserved gain that is not a depletion reserve, the pool must still hold at least
    /// that amount, or taking the gain back would go below what is held. Example: a reserved gain
    /// of 5 with 3 in the pool returns false. The first shortfall stops the check; with pop it also
    /// logs, shows text and warns.
    /// </summary>
    public bool CanRemoveCurrentActionBasedOnSpending(bool pop = false)
    {
        foreach(var resList in GainingResLists)
        {
            List<Resource> resources = resList.Resources;
            for (int k = 0; k < resources.Count; k++)
            {
                Resource res = resources[k];
                if(!res.type.IsDepletionReserve)
                {
                    int currentAmount = Game.I.resourcesHandler.GetCurrentResourceValueForType(res.type);
                    if(currentAmount < res.current)
                    {
                        if (pop)
                        {
                            Cat.Debug.LogError($"Popping no deactivate for {name} as resource {res.name} for work res list {resList.WorkAction} is {currentAmount} but {res.current} is required");
                            Cat.Debug.LogError("Container: " + Game.I.resourcesHandler.GetResourceContainer(res.type));
                            Game.I.cursorGui.PopText("nodeactivate_output");
                            feedback.Warn_MissingOutputResources();
                        }
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public bool CanBeActivated_NotAlreadyActive(bool allowUnruly = false)
    {
        if (Activated) return false;
        return CanBeActivated(allowUnruly, false, false);
    }

    public bool CanBeActivated(bool allowUnruly = false, bool pop = false, bool allowForceRemoval = false)
    {
        // A building still under construction can always be activated, before the machine check.
        if (IsState(BuildingState.WIP)) return true;

        if (IsOfProductionType(ProductionType.Machines) && HasMachine())
            return false;


        return CanBeActivated_Internal(allowUnruly, pop, allowForceRemoval);
    }

    /// <summary>
    /// Checks run in order: production block, resources, output and workers. The first failure
    /// returns false, and with pop it shows the matching message.
    /// </summary>
    protected virtual bool CanBeActivated_Internal(bool allowUnruly = false, bool pop = false, bool allowForceRemoval = false)
    {
        if (blockedProduction)
        {
            if (pop)
            {
                ParameterizedTrait conditionTrait = definition.traitForError;
                BuildingSpecialStateLogic specialState = SSComponent.SpecialStates.First(x => x.IsBlockingProduction);

                if (conditionTrait != null && specialState.bssDef.showBlockingTraitOnError)
                    BasicSingleton<EH>.I.Pop("prodblocked_reason", specialState.bssDef.GetPrettyName(), conditionTrait.GetPrettyName());
                else
                    BasicSingleton<EH>.I.Pop("prodblocked", specialState.bssDef.GetPrettyName());
            }
            return false;
        }

        // With autoChangeExchanges, a shortage first triggers a switch to a payable exchange. This
        // changes currentExchangeId even if activation fails later.
        if (definition.autoChangeExchanges && !HasEnoughResourcesForProduction(false))
        {
            AdvanceToNextAvailableProductionExchange(checkCurrentToo: false, checkResourcesNow: true);
        }

        if (!HasEnoughResourcesForProduction(pop)) return false;

        

        if (!definition.IsTask() && !CanActuallyProduceSomeOutput(true))
        {
            if (pop)
                BasicSingleton<EH>.I.Pop("nooutput");
            return false;
        }

        // Worker checks apply only when there are no workers and the building needs them. Forced
        // removal counts for the first check only when pop is set.
        if (!HasWorkers() && definition.NeedsWorkers())
        {
            bool canForceRemove = pop ? CanForceRemoveFromJobs : false;
			if (!CanAddWorkerForProduction(canForceRemove))
			{
                if(!allowUnruly)
                {
                    // Here allowUnruly is false, so the condition below returns true exactly when
                    // a worker can be added after the forced removal.
                    if (allowForceRemoval && CanForceRemoveFromJobs)
                    {
                        if(ForceRemovalOfJob || IsProfessionalBuilding())
                        {
							TryForceRemovalFromJobs(WorkAction.Use);
							if (!(!CanAddWorkerForProduction(pop) && !allowUnruly))
								return true;
						}

                    }
                    else if(CanForceRemoveFromJobs && !CanAddWorkerForProduction(pop))
                    {
                        return false;
                    }
                }
			}

		}

        // Every path not rejected above ends here, including unruly activation without a worker.
        return true;
    }
}
