/*
 * Manages a building's special states (status effects) and the rules tied to them: adding one runs
 * through null, ruins, eligibility, duration refresh, capacity and trait-immunity checks, then
 * clears overridden states and raises notifications before attaching a BuildingSpecialStateLogic
 * component. Most state queries and removals delegate to SSComponent, while RefreshSSEffects turns
 * the active states' flags into production, worker and dwelling blocks. The same file computes the
 * gem totals a building contributes to scales, handles action completion and rollback, collects
 * own, global and neighbouring traits for curing and event reactions, and CheckSSConstraints keeps
 * the off-season, abandoned and unreachable states in step with the building's situation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
	public BuildingSaveData saveData = new BuildingSaveData();

	/// <summary>
	/// Counts per modifier type for this building.
	/// </summary>
	public Dictionary<ModifierType, int> modifiersDict = new Dictionary<ModifierType, int>();

	public Dictionary<ResourceType, int> resModifiersDict = new Dictionary<ResourceType, int>();

	public Dictionary<ResourceTrait, int> resTagModifiersDict = new Dictionary<ResourceTrait, int>();

	public List<Creature> targetCreatures = new List<Creature>();

	public List<Worker> workerPips = new List<Worker>();

	/// <summary>
	/// Per-building working lists for production, workers and resource caching.
	/// </summary>
	private List<int> previousResOutputs = new List<int>();

	private List<Pipo> pickablePips = new List<Pipo>();

	private List<Worker> prevWorkers = new List<Worker>();

	protected List<Resource> currentInResCache = new List<Resource>();

	public List<WorkResList> SpendingResLists = new List<WorkResList>();

	public List<WorkResList> GainingResLists = new List<WorkResList>();

	public List<WorkResList> SpecialElderGeneratedResources = new List<WorkResList>();

	private int prevExchangeId = -1;

	/// <summary>
	/// Owns the list of active special states; nearly every special-state query and removal here
	/// delegates to it.
	/// </summary>
	public SpecialStateComponent SSComponent = new SpecialStateComponent();
    /// <summary>
    /// Memo for GetTotGemsForScale, keyed by a packed integer and emptied only by
    /// ClearModificationCaches.
    /// </summary>
    private Dictionary<int, int> totGemsCache = new Dictionary<int, int>();

	private DynamicTraits dynamicTraits = new DynamicTraits();

	/// <summary>
	/// Shared list reused by GatherAllBuildingTraits and GatherAllAffectingBuildingTraits; each
	/// call clears and refills it.
	/// </summary>
	private List<ParameterizedTrait> paramTraitsCache = new List<ParameterizedTrait>();

	private List<Creature> placedInsideCreatures = new List<Creature>();

	private Dictionary<Action, DelayedAction> delayedActions = new Dictionary<Action, DelayedAction>();

	public void PulseInfoReset()
	{
		// Cancels any pending scheduled calls of itself, so the method works both when called
		// directly and as a delayed reset.
		CancelInvoke(PulseInfoReset);
		infoUI.HideTemporaryInfo();
	}

	/// <summary>
	/// Syncs one state to a condition: true adds it, false clears it; the add result is discarded,
	/// so a rejected add goes unreported.
	/// </summary>
	private void CheckAddSpecialState(bool choice, BuildingSpecialStateDefinition bssDef)
	{
		if (choice)
		{
			AddSpecialState(bssDef);
		}
		else
		{
			ClearSpecialState(bssDef);
		}
	}

	public bool AddSpecialState(string bssName)
	{
		// An unknown name gives a null definition, which the overload rejects with false.
		BuildingSpecialStateDefinition bssDef = Game.I.specialStatesHandler.GetBSSByName(bssName);
		return AddSpecialState(bssDef);
	}

	/// <summary>
	/// Returns true only when a new logic component was attached; every rejection, including a mere
	/// duration refresh, returns false.
	/// </summary>
	public bool AddSpecialState(BuildingSpecialStateDefinition bssDef, bool loading = false)
	{
		if (bssDef == null)
		{
			return false;
		}
		if (IsState(BuildingState.Ruins))
		{
			return false;
		}
		if (!bssDef.CanAffect(this))
		{
			return false;
		}
		// When the component reports a refreshed duration, no second logic component is created
		// and the call ends with false.
		if (SSComponent.RefreshDuration(bssDef))
		{
			return false;
		}
		if (!SSComponent.CanAddSpecialState(bssDef))
		{
			Debug.LogWarning("Trying to add SS " + bssDef.name + " but we cannot!");
			return false;
		}
		// Saved states are restored while loading without rolling for immunity.
		if (!loading && BlocksSS(bssDef))
		{
			ParameterizedTrait blockingTrait = null;
			List<ParameterizedTrait> affectingTraits = GatherAllAffectingBuildingTraits();
			for (int i = 0; i < affectingTraits.Count; i++)
			{
				ParameterizedTrait trait = affectingTraits[i];
				if (trait.BlocksSpecialState(bssDef))
				{
					blockingTrait = trait;
					break;
				}
			}
			// Integer level times ten, then divided as a float: a blocking trait at level 3 gives
			// 30 / 100f = 0.3; a true roll rejects the state.
			float immunityChance = blockingTrait.Level * 10 / 100f;
			if (CRandom.I.RollControlled(immunityChance))
			{
				if (!bssDef.skipNotification)
				{
					infoUI.PopupTempPivot(new GameElementFeedback(bssDef.Icon, new LocKey("ssimmune_notification", bssDef.GetPrettyName()), LocKey.EMPTY(), 0));
				}
				return false;
			}
		}
		// With single-state mode configured, every existing state is cleared before the new one
		// goes in.
		if (!GConfig.I.allowMultipleSpecialStates)
		{
			ClearSpecialStates();
		}
		if (!bssDef.CanAffect(this))
		{
			Debug.Log("BSS " + bssDef.name + " CANNOT AFFECT THIS");
			return false;
		}
		BuildingSpecialStateLogic overriddenState = null;
		// Only the first existing state whose non-empty overridenByTag equals the new definition's
		// traitTag is replaced.
		for (int j = 0; j < SSComponent.SpecialStates.Count; j++)
		{
			BuildingSpecialStateLogic existingState = SSComponent.SpecialStates[j];
			if (existingState.bssDef.overridenByTag != "" && string.Equals(existingState.bssDef.overridenByTag, bssDef.traitTag))
			{
				overriddenState = existingState;
				break;
			}
		}
		if (overriddenState != null)
		{
			ClearSpecialState(overriddenState.bssDef);
		}
		if (!bssDef.skipNotification)
		{
			// The text message and mechanic unlock only happen after the first turn and outside
			// building placement, including the first placement.
			if (Game.I.FirstTurnPassed() && !Game.I.BuildingPlacementHandler.IsCurrentlyBuilding() && !Game.I.isPerformingFirstPlacement)
			{
				ShortMessageGUI.AddMessage(LocalizationEngine.GetText("msg_bss_add", new string[] { definition.GetPrettyName(), bssDef.GetPrettyName() }), bssDef, this);
				MonoSingleton<MechanicsHandler>.I.Unlock("BuildingSS");
			}
			Game.I.ActionsUi_Left.buildingSSDict.SetDataAvailable();
		}
		Game.I.buildingsHandler.SetASpecialStateWasSeen();
		Game.I.statisticsHandler.Increment(StatisticType.N_BUILDING_SS_ADDED, bssDef.UNIQUE_ENTITY_ID);
		// Hints and analytics are skipped while the player is placing a building.
		if (!Game.I.BuildingPlacementHandler.IsCurrentlyBuilding())
		{
			if (!bssDef.gameplayBased)
			{
				Game.I.instructionsHandler.UnlockHint("BuildingSpecialEffects");
				Game.I.instructionsHandler.UnlockHint("BSS_Curing");
			}
			if (bssDef.name == "BSS_Abandoned")
			{
				Game.I.instructionsHandler.UnlockHint("BSS_Abandoned");
				Game.I.instructionsHandler.UnlockHint("Build_dismantle");
				Game.I.instructionsHandler.TriggerPlayHints();
			}
			if (bssDef.IsProducingScaleGems())
			{
				Game.I.instructionsHandler.UnlockHint("AdditionalAttackGems");
			}
			if (GConfig.I.sendAnalytics)
			{
				AnalyticsHelper.Send("bss_assigned", new Dictionary<string, object>
				{
					{
						"bssDef",
						bssDef.name
					},
					{
						"buildingDef",
						definition.name
					}
				});
			}
		}
		BuildingSpecialStateLogic newState = null;
		// Unity's overloaded equality makes a destroyed building compare equal to null, so this
		// guards against attaching components to it.
		if (this == null)
		{
			Debug.LogError("Trying to add a BSS to a NULL building! SKIP!");
			return false;
		}
		newState = base.gameObject.AddComponent<BuildingSpecialStateLogic>();
		newState.bssDef = bssDef;
		// The state is registered with the component before Initialize runs, so initialization
		// already sees it in the list.
		SSComponent.AddSS(newState);
		newState.Initialize(this, SSComponent);
		if (!bssDef.skipNotification && Game.I.GameIsStarted() && !Game.I.BuildingPlacementHandler.IsCurrentlyBuilding())
		{
			infoUI.PopupTempPivot(new GameElementFeedback(bssDef.Icon, LocKey.RAW(bssDef.GetPrettyName()), LocKey.EMPTY(), 0));
			infoUI.AddNotification(bssDef.Icon, bssDef.defaultTurnsDuration);
		}
		// Production and activation visuals are refreshed because a new state can change both.
		RefreshFeedback();
		return true;
	}

	public bool HasSpecialState(BuildingSpecialStateDefinition bssDef)
	{
		return SSComponent.HasSpecialState(bssDef);
	}

	public void ClearAction(bool keepTargetCreatures = false)
	{
		// Tears down the action in order: work animation, special creature action entry, the
		// ActionChoice data, then the resource pool display.
		StopWorkAnimation();
		Game.I.specialCreatureActionLibrary.RemoveFromSpecialAction(this);
		ActionChoice.ClearAction();
		// The pool display update is skipped during loading.
		if (!Game.I.IsCurrentlyLoading)
		{
			Game.I.resourcesPoolGui.UpdateModificationsDueToBuilding(this);
		}
		if (!keepTargetCreatures)
		{
			targetCreatures.Clear();
		}
	}
	public bool IsProfessionalBuilding()
	{
		return definition.IsProfessional;
	}

	/// <summary>
	/// Counts down the parametric action; with 2 turns remaining and nTurns = 3 the remainder
	/// becomes -1, so the action completes.
	/// </summary>
	public IEnumerator TryAdvanceActionCompletion(int nTurns)
	{
		if (!ActionChoice.HasParametricAction())
		{
			yield break;
		}
		// A paused action keeps its remaining turns untouched.
		if (ActionLogic.ALLOW_PAUSING_ACTIONS && ActionChoice.IsPaused())
		{
			Debug.Log("Cannot advance action as it is paused");
			yield break;
		}
		Print(string.Format("TryAdvanceActionCompletion by {0}", nTurns));
		ActionChoice.remainingTurns -= nTurns;
		if (ActionChoice.remainingTurns <= 0)
		{
			ActionLogic action = ActionLogicFor(ActionChoice.action, ActionChoice.param);
			// The completion animation receives CompleteCurrentAction as its callback, and the
			// action is ended only after the animation finishes.
			yield return action.AnimateActionCompletionCO(this, CompleteCurrentAction);
			EndAction(completed: true);
		}
	}

	/// <summary>
	/// Resolved anew through the buildings handler on every access from the current action and its
	/// parameter.
	/// </summary>
	public ActionLogic CurrentActionLogic => ActionLogicFor(ActionChoice.action, ActionChoice.param);

	public ActionLogic ActionLogicFor(WorkAction action, int param = 0)
	{
		return Game.I.buildingsHandler.GetActionLogic(action, param, this);
	}

	private void CompleteCurrentAction()
	{
		CurrentActionLogic?.CompletePerform(this);
	}

	private void RollbackCurrentAction()
	{
		CurrentActionLogic?.Rollback();
		// isAnimatingAction stays true until the exit animation's callback, or the immediate
		// post-animation callback when animations are skipped, resets it.
		isAnimatingAction = true;
		if (PERFORM_ACTION_VERBOSE)
		{
			Debug.LogError(string.Format("[Action] AnimateAction RollbackCurrentAction {0} {1}", CurrentActionLogic.Action, name));
		}
		EndActionAndClearIfFake();
		if (ALWAYS_SKIP_ACTION_ANIMATIONS)
		{
			FinalActionPostAnimation(delegate
			{
				isAnimatingAction = false;
			});
		}
		else
		{
			StartCoroutine(AnimateActionCO(feedback.ExitSpecialActionCO, delegate
			{
				isAnimatingAction = false;
			}));
		}
	}

	public void EndAction(bool completed, bool keepTargetCreatures = false)
	{
		// Read before ClearAction resets ActionChoice, so the training check below still sees the
		// finished action.
		WorkAction action = ActionChoice.action;
		RemoveAllWorkers();
		feedback.ClearStructure();
		ClearAction(keepTargetCreatures);
		// Reactivates the building after finished profession training when the config keeps
		// trained pips on the job.
		if (action == WorkAction.TrainProfession && completed && GConfig.I.keepTrainedOnTheJob)
		{
			_weWantThisActivated = true;
		}
	}

	public bool IsClassBuilding()
	{
		return definition.IsClassBuilding();
	}

	public bool HasAnySpecialState(Alignment alignment = Alignment.NONE)
	{
		return SSComponent.HasAnySpecialState(alignment);
	}

	public BuildingSpecialStateLogic GetSpecialState(int sequentialIndex)
	{
		return SSComponent.GetSpecialState(sequentialIndex);
	}

	public BuildingSpecialStateLogic GetSpecialState(BuildingSpecialStateDefinition ssDef)
	{
		return SSComponent.GetSpecialState(ssDef);
	}
    public int SpecialStatesNumber => SSComponent.SpecialStatesNumber;
    public void ClearSpecialStates(Alignment ofAlignment = Alignment.NONE)
	{
		SSComponent.ClearSpecialStates(ofAlignment);
	}

	public void ClearSpecialState(BuildingSpecialStateDefinition bssDef)
	{
		SSComponent.ClearSpecialState(bssDef);
	}

	private void UpdateSpecialStates()
	{
		SSComponent.UpdateSpecialStates();
	}

	public override void CheckEventReaction(EventDefinition eventDef)
	{
		SSComponent.CheckEventReaction(eventDef);
	}

	/// <summary>
	/// Recomputes every flag from scratch: a flag is set if any active state carries it and cleared
	/// if none does, so removing the last such state lifts the effect.
	/// </summary>
	public void RefreshSSEffects()
	{
		bool hasProdHalvedBSS = false;
		for (int j = 0; j < SSComponent.SpecialStates.Count; j++)
		{
			if (SSComponent.SpecialStates[j].bssDef.productionHalved)
			{
				hasProdHalvedBSS = true;
				break;
			}
		}

        SetHalvedProduction(hasProdHalvedBSS);
		bool hasProdBlockedBSS = false;
		for (int i = 0; i < SSComponent.SpecialStates.Count; i++)
		{
			if (SSComponent.SpecialStates[i].bssDef.productionBlocked)
			{
				hasProdBlockedBSS = true;
				break;
			}
		}

        SetBlockedProduction(hasProdBlockedBSS);
		bool hasAllPipsBlockedBSS = false;
		for (int k = 0; k < SSComponent.SpecialStates.Count; k++)
		{
			if (SSComponent.SpecialStates[k].bssDef.allPipsBlocked)
			{
				hasAllPipsBlockedBSS = true;
				break;
			}
		}

        SetAllPipsBlocked(hasAllPipsBlockedBSS);
        // Growth and dwelling blocks only apply to dwellings.
        if (this is BuildingDwelling)
		{
			BuildingDwelling buildingDwelling = this as BuildingDwelling;
			bool hasGrowthBlockedBSS = false;
			for (int l = 0; l < SSComponent.SpecialStates.Count; l++)
			{
				if (SSComponent.SpecialStates[l].bssDef.growthBlocked)
				{
					hasGrowthBlockedBSS = true;
					break;
				}
			}

            buildingDwelling.SetGrowthBlocked(hasGrowthBlockedBSS);
			bool hasDwellingBlockedBSS = false;
			for (int i2 = 0; i2 < SSComponent.SpecialStates.Count; i2++)
			{
				if (SSComponent.SpecialStates[i2].bssDef.dwellingBlocked)
				{
					hasDwellingBlockedBSS = true;
					break;
				}
			}

            buildingDwelling.SetDwellingBlocked(hasDwellingBlockedBSS);
		}
		// Runs after the dwelling flags change so homeless creatures can claim homes that became
		// available.
		Game.I.buildingsHandler.CheckForHomelessCreaturesFindingHomes();
	}

	public bool HasSomeFreePipNeedingCure(CreatureSpecialStateDefinition cssDef)
	{
		// Without a trait that cures this state the building never offers patients.
		if(!CanCure(cssDef))
			return false;
		return GetPatientsForCuring(cssDef).Count > 0;
	}
	/// <summary>
	/// Returns pips with the state that can be cured from it; if the state does not stop work, busy
	/// pips are dropped, and pips whose action occupies them are always dropped.
	/// </summary>
	public List<Pipo> GetPatientsForCuring(CreatureSpecialStateDefinition cssDef)
	{
		List<Pipo> list = Game.I.pipsHandler.GetAllPips().Where((Pipo p) => p.HasSpecialState(cssDef) && !p.CannotBeCuredFrom(cssDef)).ToList();
		if (list.Count == 0)
		{
			return list;
		}
		if (!cssDef.cannotWork)
		{
			list.RemoveWhere((Pipo p) => !p.Free);
		}
		list.RemoveWhere((Pipo p) => p.HasActionOccupying);
		return list;
	}
	/// <summary>
	/// Scans definition traits then dynamic traits, keeping the last match, so a curing dynamic
	/// trait takes precedence over a definition trait.
	/// </summary>
	public ParameterizedTrait TraitForCuring(CreatureSpecialStateDefinition cssDef)
	{
		ParameterizedTrait found = null;
        void Action(ParameterizedTrait x)
        {
            if (x.CanCure(cssDef))
            {
                found = x;
            }
        }
		for (int k = 0; k < definition.AllTraits.r.Count; k++)
		{
			Action(definition.AllTraits.r[k]);
		}
		for (int l = 0; l < DynamicTraits.Pairs.Count; l++)
		{
			Action(DynamicTraits.Pairs[l].ptr);
		}
        return found;
	}
	public bool CanCure(CreatureSpecialStateDefinition cssDef) => TraitForCuring(cssDef) != null;
	
	public bool Walkable => definition.flagWalkable;
	
	public bool Enterable => definition.flagEnterable;
	
	public void AddSpecialStateNotification(BuildingSpecialStateLogic ss)
	{
		// Shows the state's icon with its remaining lasting turns.
		infoUI.AddNotification(ss.bssDef.Icon, ss.LastingTurns, false, true);
	}

	public void RemoveSpecialStateNotification(BuildingSpecialStateLogic ss)
	{
		infoUI.RemoveNotification(ss.bssDef.Icon);
	}

	/// <summary>
	/// Turning the block on removes workers and clears the action; turning it off only resets the
	/// flag and restores neither.
	/// </summary>
	public void SetBlockedProduction(bool choice)
	{
		blockedProduction = choice;
		if (choice)
		{
			RemoveAllWorkers();
			ClearAction();
		}
	}

	public void SetHalvedProduction(bool choice)
	{
		halvedProduction = choice;
	}

	/// <summary>
	/// Setting the block removes all workers; clearing it does not reassign them.
	/// </summary>
	public void SetAllPipsBlocked(bool choice)
	{
		allPipsBlocked = choice;
		if (choice)
		{
			RemoveAllWorkers();
		}
	}

	public void HoldCurrentProduction()
	{
		feedback.HoldCurrentProduction();
	}

	public void ReleaseCurrentProduction()
	{
		feedback.ReleaseCurrentProduction();
	}

	public void HideGUI()
	{
		feedback.ForceHideGUI();
	}

	public void RefreshFeedback()
	{
		UpdateActivationFeedback();
		feedback.RefreshDynamicProductionPopUp();
		feedback.RefreshProduction();
		// Wind is reapplied with the current global force after the production visuals refresh.
		ApplyWind(Game.I.WindHandler.WindForce);
	}
	
	public void RefreshDesaturation() 
	{
		UpdateActivationFeedback();
	}

    public virtual void UpdateActivationFeedback()
    {
		feedback.UpdateActivationFeedback();
    }

    /// <summary>
    /// The terrain places the object first; its position is then snapped to the building's own
    /// position.
    /// </summary>
    public override void PlaceHere(GameObject go, bool reparent = false)
	{
		Terrain.PlaceHere(go, reparent);
		go.transform.position = transform.position;
	}
	
	public void SpawnHere(GameWorldElement el)
	{
		terrain.PlaceCreatureHere(el, moveStraigt: true);
	}
	
	/// <summary>
	/// If reading the building's name or gameObject throws, the message is still logged with the
	/// exception.
	/// </summary>
	protected void Print(string s)
	{
		try
		{
			Debug.Log(name + " " + s, gameObject);
		}
		catch (Exception ex)
		{
			Debug.LogError("[NULL building] " + s);
			Debug.LogError(ex);
		}
	}

	public static void SPrint(Building b, string s)
	{
		try
		{
			Debug.Log(b.name + " " + s, b.gameObject);
		}
		catch (Exception ex)
		{
			Debug.LogError("[NULL building] " + s);
			Debug.LogError(ex);
		}
	}

	public bool HasSpecialUseAction()
	{
		// A non-empty action key marks a building with a special creature action.
		return definition.specialCreatureActionKey != "";
	}

	public Building()
	{
		CurrentProductionStage = 0;
	}

	private void PlayWorkSFX(bool spatialized)
	{
		// No sound plays when the definition is missing or has no working clips; otherwise one
		// clip is picked from the array.
		if (!(definition == null) && definition.workingClips != null && definition.workingClips.Length != 0)
		{
			Game.I.audioController.Play(base.transform.position, definition.workingClips.ChooseOne(), 0f, 0f, false, false, 1f, spatialized, SfxType.UI);
		}
	}

	/// <summary>
	/// Sums the max of every gem resource that passes Creature.GemFunc for the given function type;
	/// the filter reads static Creature.GemFuncParam fields, so callers must set them beforehand.
	/// </summary>
	private int GetTotalGemsWithFunc(GemFuncType gemFuncType, GemSourceType gemSourceType = GemSourceType.ALL, GameElementDefinition parameterDef = null, bool forTopPulsing = false)
	{
		int total = 0;
		void Action(ParameterizedTrait ptr)
		{
			BuildingTrait buildingTrait = (BuildingTrait)ptr.trait;
			if (buildingTrait.ScaleGem == null)
			{
				return;
			}
			Resource scaleGem = buildingTrait.ScaleGem;
			if (Creature.GemFunc(scaleGem, gemFuncType))
			{
				total += scaleGem.max;
			}
		}
		if (gemSourceType == GemSourceType.ALL || gemSourceType == GemSourceType.Production)
		{
			// Production outputs count only when the building is activated and the total is for
			// the top pulsing display.
			if (Activated && forTopPulsing)
			{
				for (int j = 0; j < outputResources.Length; j++)
				{
					Resource resource = outputResources[j];
					if (Creature.GemFunc(resource, gemFuncType))
					{
						total += resource.max;
					}
				}
			}
		}
		if (gemSourceType == GemSourceType.ALL || gemSourceType == GemSourceType.SS)
		{
			for (int k = 0; k < SSComponent.SpecialStates.Count; k++)
			{
				BuildingSpecialStateLogic specialState = SSComponent.SpecialStates[k];
				// With a parameter definition, only the state with that definition is counted;
				// with none, all states are.
				if (!(parameterDef != null) || !(specialState.bssDef != parameterDef) )
				{
					// A state currently being cured by a CureBSS action whose param equals its ID
					// no longer contributes its gem.
					if (specialState.bssDef.IsProducingScaleGems() && (!ActionChoice.HasAsCurrentAction(WorkAction.CureBSS) || ActionChoice.param != specialState.bssDef.ID))
					{
						Resource producedScaleGem = specialState.bssDef.producedScaleGem;
						if (Creature.GemFunc(producedScaleGem, gemFuncType))
						{
							total += producedScaleGem.max;
						}
					}
				}
			}
		}
		// Trait gems count only while traits are active; every trait is cast to BuildingTrait.
		if ((gemSourceType == GemSourceType.ALL || gemSourceType == GemSourceType.Traits) && TraitsAreActive())
		{
			List<ParameterizedTrait> traits = definition.AllTraits.r;
            for (int i = 0; i < traits.Count; i++)
            {
                Action(traits[i]);
            }

            for (int l = 0; l < DynamicTraits.Pairs.Count; l++)
            {
                Action(DynamicTraits.Pairs[l].ptr);
            }
        }
		return total;
	}

	public int GetTotalProducedGems(ResourceType gemResType, bool forTopPulsing = false)
	{
		// Sets the static filter parameter that GemFunc reads for the Res function; this total is
		// not memoized.
		Creature.GemFuncParam1 = gemResType;
		return GetTotalGemsWithFunc(GemFuncType.Res, GemSourceType.ALL, null, forTopPulsing);
	}
	public void ClearModificationCaches()
	{
		totGemsCache.Clear();
	}
	public int GetTotGemsForScale(ScaleDefinition scale, bool forLowering, GemSourceType gemSourceType = GemSourceType.ALL, GameElementDefinition parameterDef = null)
	{
		// Packs the arguments into one key: scale ID 3, forLowering, source value 2 and parameter
		// ID 7 give 300000 + 1000 + 20000 + 7 = 321007.
		int key = scale.ID * 100000 + (forLowering ? 1000 : 0) + (int)gemSourceType * 10000 + ((parameterDef != null) ? parameterDef.ID : 0);
		if (totGemsCache.TryGetValue(key, out var value))
		{
			return value;
		}
		// The static filter parameters are set only on a cache miss, just before the sum is
		// computed.
		Creature.GemFuncParam2 = scale;
		Creature.GemFuncParam3 = forLowering;
		totGemsCache[key] = GetTotalGemsWithFunc(GemFuncType.Scale, gemSourceType, parameterDef);
		return totGemsCache[key];
	}

	/// <summary>
	/// Sums elder-generated resources matching the scale directly through MatchesScale, without the
	/// cache or GemFunc.
	/// </summary>
	public int GetTotGemsForScale_ForElder(ScaleDefinition scale, bool forLowering, GemSourceType gemSourceType = GemSourceType.ALL, GameElementDefinition parameterDef = null)
	{
		int total = 0;
		for (int i = 0; i < SpecialElderGeneratedResources.Count; i++)
		{
			foreach (Resource resource in SpecialElderGeneratedResources[i].Resources)
			{
				if (resource.MatchesScale(scale, forLowering))
				{
					total += resource.max;
				}
			}
		}
		return total;
	}

	public CreatureSpecialStateDefinition CSSDefForAddition
	{
		get
		{
			return SSComponent.CSSDefForAddition;
		}
	}

	/// <summary>
	/// True only when there are workers and at least one of them lacks the state queued for
	/// addition.
	/// </summary>
	public bool IsMarkedForCSSAddition
	{
		get
		{
			if (!HasWorkers())
			{
				return false;
			}
			if (GetWorkerForCSSAddition() == null)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Returns the first worker without the queued creature state, or null when no state is queued
	/// or every worker has it.
	/// </summary>
	private Worker GetWorkerForCSSAddition()
	{
		CreatureSpecialStateDefinition cssDefForAddition = CSSDefForAddition;
		if (cssDefForAddition == null)
		{
			return null;
		}
		Worker result = null;
		List<Worker> workers = GetWorkers();
		foreach (Worker item in workers)
		{
			if (!item.HasSpecialState(cssDefForAddition))
			{
				result = item;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Requires IsMarkedForCSSAddition to be true so that a worker is found; the state is applied
	/// between the optional preparation and wait steps, and the worker's logic is unpaused at the
	/// end.
	/// </summary>
	public IEnumerator AnimateMarkedCSSAdditionCO()
	{
		CreatureSpecialStateDefinition cssDef = CSSDefForAddition;
		Worker worker = GetWorkerForCSSAddition();
		if (!TConfig.I.SuperFastPassTurn_PrepareAnims)
		{
			yield return worker.PrepareForAnimationCO(checkAppearing: true, checkPainted: true, checkIgnoreScale: false, 1f);
		}
		worker.AddSpecialState(cssDef);
		if (!TConfig.I.FastPassTurn_PassTurnSpeed)
		{
			yield return new WaitForSeconds(GConfig.I.pipPostMarkedAnimationWait);
		}
		worker.UnpauseAllLogic();
	}

	/// <summary>
	/// Only a currently unreachable building can be cured; it is asked whether a road can reach it
	/// once b is taken into account.
	/// </summary>
	public bool WillCureUnreachableAfter(Building b)
	{
		if (!IsUnreachable)
		{
			return false;
		}
		return Game.I.BuildingPlacementHandler.CanBeReachedWithRoad(this, b);
	}
	
	private bool TestUnreachable()
	{
		return !Game.I.BuildingPlacementHandler.CanBeReachedWithRoad(this, null);
    }

	/// <summary>
	/// A building that is not built is never abandoned; otherwise either enabled test (no
	/// producible output, or unmet production requirements ignoring pavements) marks it abandoned.
	/// </summary>
	private bool TestAbandoned()
	{
		bool result = false;
		if (!IsBuilt)
		{
			return false;
		}
		if (ZERO_PRODUCTION_BECOMES_ABANDONED || definition.IsPipDwelling())
		{
			result = result || !CanActuallyProduceSomeOutput(false, DEBUG_ABANDONED);
			if (DEBUG_ABANDONED && result)
			{
				Debug.LogError("Building " + name + " is ABANDONED due to !CanActuallyProduceSomeOutput", gameObject);
			}
		}
		if (NEW_ABANDONED_MECHANIC)
		{
			result = result || !FulfillsRequirementsForProduction(ignorePavements: true, DEBUG_ABANDONED);
			if (DEBUG_ABANDONED && result)
			{
				Debug.LogError("Building " + name + " is ABANDONED due to !FulfillsRequirementsForProduction", gameObject);
			}
		}
		return result;
	}

	public bool CanUseForActions => !blockedProduction;

	public bool IsAbandonedOrOffSeason => HasSpecialState(Game.I.specialStatesHandler.AbandonedBSS) || HasSpecialState(Game.I.specialStatesHandler.OffSeasonBSS);

	/// <summary>
	/// True for the abandoned state only when the off-season state is not also present.
	/// </summary>
	public bool IsAbandonedNotOffSeason => HasSpecialState(Game.I.specialStatesHandler.AbandonedBSS) && !HasSpecialState(Game.I.specialStatesHandler.OffSeasonBSS);

	public bool IsUnreachable => HasSpecialState(Game.I.specialStatesHandler.UnreachableBSS);

	public bool IsReachable => !IsUnreachable;

	public void CheckSSConstraints()
	{
		// Nothing is checked while a building position is being chosen.
		if (Game.I.BuildingPlacementHandler.IsChoosingPosition())
		{
			return;
		}
		if (!NEW_ABANDONED_MECHANIC)
		{
			if (definition.IsPipDwelling())
			{
				return;
			}
		}
		bool skipAbandoned = false;
		CheckSeasonalState(out var hasBadSeason, out var hasGoodSeason, out var hasOffSeason);
		// Off-season needs both the bad-season and off-season results; when it applies, the
		// abandoned test is skipped and the abandoned state is cleared.
		bool isOffSeason = hasBadSeason && hasOffSeason;
		CheckAddSpecialState(isOffSeason, Game.I.specialStatesHandler.OffSeasonBSS);
		if (isOffSeason)
		{
			skipAbandoned = true;
		}
		bool abandoned = !skipAbandoned && TestAbandoned();
		CheckAddSpecialState(abandoned, Game.I.specialStatesHandler.AbandonedBSS);
		// The static flag is raised only around the second test so TestAbandoned evaluates
		// upcoming conditions; it runs only when the building is not already abandoned, and a
		// positive result only sets a warning icon.
		if (ALLOW_CHECK_FUTURE_ABANDONED)
		{
			CHECK_FOR_FUTURE_ABANDONED = true;
			abandoned = !skipAbandoned && !abandoned && TestAbandoned();
			CHECK_FOR_FUTURE_ABANDONED = false;
			if (abandoned)
			{
				TemporaryStateIcon = Game.I.specialStatesHandler.AbandonedBSS.SpecificIcon;
			}
			feedback.CheckShowWarningSigns(false, false);
		}
		bool wasUnreachable = HasSpecialState(Game.I.specialStatesHandler.UnreachableBSS);
		bool isUnreachable = TestUnreachable();
		CheckAddSpecialState(isUnreachable, Game.I.specialStatesHandler.UnreachableBSS);
		// Regaining reachability builds a fresh road to the building; losing it deletes the stored
		// road and forgets it.
		if (wasUnreachable && !isUnreachable)
		{
			currentRoad = Game.I.mapController.BuildNewRoadTo(transform.position, this);
		}
		else if (!wasUnreachable & isUnreachable && currentRoad != null)
		{
			Game.I.mapController.DeleteRoad(currentRoad);
			currentRoad = null;
		}
	}

	/// <summary>
	/// Checks all affecting traits, including global immunity traits and neighbours' traits, and
	/// stops at the first one that attracts the event.
	/// </summary>
	public bool AttractsEvent(EventDefinition ev)
	{
		bool result = false;
		List<ParameterizedTrait> list = GatherAllAffectingBuildingTraits();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].AttractsEvent(ev))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same scan as AttractsEvent, true as soon as one affecting trait repels the event.
	/// </summary>
	public bool RepelsEvent(EventDefinition ev)
	{
		bool result = false;
		List<ParameterizedTrait> list = GatherAllAffectingBuildingTraits();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].RepelsEvent(ev))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same scan, true as soon as one affecting trait grants immunity to the event.
	/// </summary>
	public bool ImmuneToEvent(EventDefinition ev)
	{
		bool result = false;
		List<ParameterizedTrait> list = GatherAllAffectingBuildingTraits();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].ImmuneToEvent(ev))
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public DynamicTraits DynamicTraits
	{
		get
		{
			return dynamicTraits;
		}
		// Replacing the whole collection also refreshes the trait display.
		set
		{
			dynamicTraits = value;
			RefreshTraitsUI();
		}
	}

	public void AddDynamicTrait(ParameterizedTrait ptr, int duration = 0)
	{
		// Marks the trait as encountered before adding it with its duration.
		ptr.trait.SetEncountered();
		DynamicTraits.Add(ptr, duration);
		RefreshTraitsUI();
	}

	public void RemoveDynamicTrait(ParameterizedTrait ptr)
	{
		DynamicTraits.Remove(ptr);
		RefreshTraitsUI();
	}

	public void RefreshTraitsUI()
	{
		infoUI.HideTraits();
	}

	public bool HasDynTraits()
	{
		return dynamicTraits.Any();
	}

	/// <summary>
	/// Yields the dynamic traits lazily, reading Pairs at each step.
	/// </summary>
	public IEnumerable<ParameterizedTrait> DynamicParTraits
	{
		get
		{
			for (int iTrait = 0; iTrait < DynamicTraits.Pairs.Count; iTrait++)
			{
				DynamicTraits.TraitPair tPair = DynamicTraits.Pairs[iTrait];
				yield return tPair.ptr;
			}
		}
	}

	/// <summary>
	/// Returns the shared cache list with definition traits followed by dynamic traits; the next
	/// call clears it, so callers must not hold the result across calls.
	/// </summary>
	public List<ParameterizedTrait> GatherAllBuildingTraits()
	{
		paramTraitsCache.Clear();
		for (int i = 0; i < definition.AllTraits.r.Count; i++)
		{
			ParameterizedTrait item = definition.AllTraits.r[i];
			paramTraitsCache.Add(item);
		}
		for (int j = 0; j < DynamicTraits.Pairs.Count; j++)
		{
			DynamicTraits.TraitPair tPair = DynamicTraits.Pairs[j];
			paramTraitsCache.Add(tPair.ptr);
		}
		return paramTraitsCache;
	}

	/// <summary>
	/// Extends this building's trait list with global SSImmunity traits and with each other
	/// building's traits whose condition grid reaches this building's cell.
	/// </summary>
	public List<ParameterizedTrait> GatherAllAffectingBuildingTraits()
	{
		GatherAllBuildingTraits();
		for (int k = 0; k < GameElementDefinition.GlobalTraits.Count; k++)
		{
			ParameterizedTrait ptr = GameElementDefinition.GlobalTraits[k];
			if (ptr.trait is SSImmunity_BuildingTrait)
			{
				paramTraitsCache.Add(ptr);
			}
		}
		for (int l = 0; l < Game.I.buildingsHandler.currentBuildings.Count; l++)
		{
			Building building = Game.I.buildingsHandler.currentBuildings[l];
			if (building == this)
			{
				continue;
			}
			// Uses the other building's own cache, so this building's list is not cleared
			// mid-loop.
			List<ParameterizedTrait> list = building.GatherAllBuildingTraits();
			for (int i = 0; i < list.Count; i++)
			{
				ParameterizedTrait trait = list[i];
				List<Cell> neighboursForTraits = Game.I.grid.GetNeighboursForTraits(building.terrain.cell, ((BuildingTrait)trait.trait).conditionGridType);
				for (int j = 0; j < neighboursForTraits.Count; j++)
				{
					// A trait is added once, at its first neighbouring cell matching this cell.
					if (neighboursForTraits[j].Match(terrain.cell))
					{
						paramTraitsCache.Add(trait);
						break;
					}
				}
			}
		}
		return paramTraitsCache;
	}

	public GameElementDefinition Definition => definition;

	/// <summary>
	/// Reduces to built, activated and not production-blocked, since the multi-stage term is only
	/// true when Activated already is.
	/// </summary>
	public virtual bool ShouldAnimate => IsBuilt && ((IsInMiddleOfMultiStageProduction && Activated) || Activated) && !blockedProduction;
}
