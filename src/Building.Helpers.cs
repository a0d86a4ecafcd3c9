/*
 * Helpers of the partial Building class cover presence checks, reloading resource reservations
 * from save data, trait queries, wind and living effects, creatures placed inside, delayed
 * callbacks and worker counts. A building that is not Present still counts for gameplay while the
 * placement handler is positioning that same building. The trait queries each gather the affecting
 * traits and stop at the first trait that answers yes. The two reserve loaders read
 * saveData.actionChoice and do nothing unless GConfig spendOnCommit is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Building : GameWorldElement, IGameplayElement, ISSTarget
{
	public static bool VERBOSE_ANIM = false;
	public static bool TASKS_MAY_REQUIRE_PROFESSIONALS = true;
	public static bool DEBUG_SPECIAL_STATES = false;
	public static UIDFactory UIDs = new UIDFactory();
	public static bool CHECK_FOR_FUTURE_ABANDONED = false;
	private static bool FIX_ENHANCERS = false;
	public static bool PLAN_SEPARATE_FROM_WORKER = true;
	private static List<Pipo> fallbacks = new List<Pipo>();
	private static List<Pipo> freedPips = new List<Pipo>();
	private static List<Building> freedBuildings = new List<Building>();
	private static List<WorkAction> freedActions = new List<WorkAction>();
	private static List<int> freedParams = new List<int>();
	public static bool VERBOSE_FORCE_REMOVAL = true;
	public static bool ALLOW_FORCE_REMOVAL_OF_JOB = true;
	public static bool ALLOW_FORCE_REMOVAL_FROM_SPECIAL_ACTIONS = true;
	public static bool ALLOW_FORCE_REMOVAL_ON_SPECIAL_ACTIONS = true;
	public static bool EXPAND_RESOURCES_FROM_INPUTS = false;
	public static bool ALWAYS_SKIP_ACTION_ANIMATIONS = true;
	public static bool NEW_ABANDONED_MECHANIC = true;
	public static bool DEBUG_ABANDONED = false;
	public static bool ALLOW_CHECK_FUTURE_ABANDONED = true;
	public static bool ZERO_PRODUCTION_BECOMES_ABANDONED = false;
	/// <summary>
	/// The result does not depend on onPostBuildingChoice; it equals CountsForGameplayPurposes.
	/// </summary>
	public bool CountsForReachability(bool onPostBuildingChoice = false)
	{
		return Present || (Game.I.BuildingPlacementHandler.IsChoosingPosition() && Game.I.BuildingPlacementHandler.CurrentBuilding == this);
	}
	public bool CountsForTraits
	{
		get { return CountsForGameplayPurposes; }
	}
	public bool CountsForGameplayPurposes
	{
		get { return Present || (Game.I.BuildingPlacementHandler.IsChoosingPosition() && Game.I.BuildingPlacementHandler.CurrentBuilding == this); }
	}
	public void ClearBuilding()
	{
		if (this is BuildingDwelling)
		{
            (this as BuildingDwelling)?.RemoveAllFromHome();
		}
		terrain.ClearBuilding();
	}
	private void EndActionAndClearIfFake()
	{
		ActCorrect(0f);
		EndAction(false, false);
		// Buildings whose definition is isFakeForAction are cleared from their terrain once the
		// action has ended.
		if (definition.isFakeForAction)
		{
			terrain.ClearBuilding();
		}
	}
	public void LoadGainingReserves()
	{
		if (!GConfig.I.spendOnCommit)
		{
			return;
		}
		// Build, Plant, Use and NONE never reserve gains here, and neither do actions whose logic
		// is not a gain action.
		WorkAction action = saveData.actionChoice.action;
		if (action == WorkAction.NONE || action == WorkAction.Use || action == WorkAction.Build || action == WorkAction.Plant)
		{
			return;
		}
		if (!CurrentActionLogic.IsGainAction)
		{
			return;
		}
		ReserveGaining(action, CurrentActionLogic.Cost().Resources);
	}
	public void LoadSpendingReserves()
	{
		if (!GConfig.I.spendOnCommit)
		{
			return;
		}
		WorkAction action = saveData.actionChoice.action;
		// Build, Plant and Rebuild reserve the full BuildCost only while CurrentBuildingStage is
		// 0.
		if (action != WorkAction.Build && action != WorkAction.Plant && action != WorkAction.Rebuild)
		{
			if (action == WorkAction.Task)
			{
				// A Task reserves only when remainingTurns still equals the definition's turns;
				// with 3 turns, 3 remaining reserves but 2 remaining does not.
				if (!CurrentActionLogic.IsGainAction && saveData.actionChoice.remainingTurns == actionBuildingDef.BuildCost.Turns)
				{
					ReserveSpending(action, CurrentActionLogic.Cost().Resources);
				}
			}
			else if (action != WorkAction.NONE && action != WorkAction.Use)
			{
				// Other actions reserve their cost unless the building is mid special action or
				// the action gains resources.
				if (!IsInMidSpecialAction && !CurrentActionLogic.IsGainAction)
				{
					ReserveSpending(action, CurrentActionLogic.Cost().Resources);
				}
			}
		}
		else if (CurrentBuildingStage == 0)
		{
			ReserveSpending(action, BuildCost);
		}
		// Once spendOnCommit is on, this runs for every saved action, including NONE and Use,
		// after any reservation above.
		InitialiseInOutResources();
		UpdateOutputResources();
		AutoAssignResources();
	}
	public bool IsSusceptibleToSS(BuildingSpecialStateDefinition bssDef)
	{
		// The result is false when no affecting traits are gathered.
		bool susceptible = false;
		List<ParameterizedTrait> traits = GatherAllAffectingBuildingTraits();
		for (int i = 0; i < traits.Count; i++)
		{
			if (traits[i].IsSusceptibleToSS(bssDef))
			{
				susceptible = true;
				break;
			}
		}
		return susceptible;
	}
	public bool BlocksSS(BuildingSpecialStateDefinition bssDef)
	{
		// An unblockable state returns before any traits are gathered.
		if (bssDef.Unblockable)
		{
			return false;
		}
		bool blocks = false;
		List<ParameterizedTrait> traits = GatherAllAffectingBuildingTraits();
		for (int i = 0; i < traits.Count; i++)
		{
			if (traits[i].BlocksSpecialState(bssDef))
			{
				blocks = true;
				break;
			}
		}
		return blocks;
	}
	public void ApplyWind(float currentWindForce)
	{
		// Sprite tick speed uses the magnitude, so a force of -2 animates like 2, while the
		// effects receive the signed force.
		float windSpeed = Mathf.Abs(currentWindForce);
		if (definition.AffectedByWind)
		{
			feedback.buildingSpriteFeedback.buildingComposite.SetTickSpeed(windSpeed);
		}
		if (activeFXGo != null)
		{
			activeFXGo.GetComponent<SpecialFX>().ApplyWind(currentWindForce);
		}
		if (smokeFX != null)
		{
			smokeFX.ApplyWind(currentWindForce);
		}
	}
	public List<Creature> PlacedInsideCreatures
	{
		get { return placedInsideCreatures; }
	}
	public Creature GetPlacedInside(int i)
	{
		return placedInsideCreatures[i];
	}
	private void InitPlacedInside()
	{
		placedInsideCreatures.Clear();
	}
	public bool HasSpaceForPlacedInside
	{
		get { return NPlacedInside < NMaxPlacedInside; }
	}
	public int NPlacedInside
	{
		get { return placedInsideCreatures.Count; }
	}
	public int NMaxPlacedInside
	{
		get
		{
            // Capacity is the Value of the first PipWelcoming_BuildingTrait in the definition's
            // own traits, not in the affecting traits.
            BuildingTrait welcomingTrait = null;
            foreach (BuildingTrait trait in definition.traits)
            {
                if (trait is PipWelcoming_BuildingTrait)
                {
                    welcomingTrait = trait;
                    break;
                }
            }
			return welcomingTrait.Value;
		}
	}
	public void AddPlacedInside(Creature c)
	{
		// The creature is linked to this building before it is listed and before
		// OnPlacedInside(true) runs.
		c.placedInsideBuilding.Set(this);
        placedInsideCreatures.Add(c);
        c.OnPlacedInside(placedIn: true);
	}
	public void RemovePlacedInside(Creature c)
	{
		c.placedInsideBuilding.Unset();
		placedInsideCreatures.Remove(c);
		c.OnPlacedInside(false);
	}
	public void RemoveAllPlacedInside()
	{
		// Each creature is unset and notified inside the loop, and the list is cleared once
		// afterwards, so no entry is removed while iterating.
		for (int i = 0; i < placedInsideCreatures.Count; i++)
		{
			Creature creature = placedInsideCreatures[i];
            creature.placedInsideBuilding.Unset();
            creature.OnPlacedInside(placedIn: false);
		}
		placedInsideCreatures.Clear();
	}
	public bool HasAsCustomAction(WorkAction action)
	{
		if (definition.CustomAction == action)
		{
			return true;
		}
		List<ParameterizedTrait> list = GatherAllAffectingBuildingTraits();
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].HasAsCustomAction(action))
			{
				return true;
			}
		}
		return false;
	}
	public AffinityTerrain_BuildingTrait GetAffinityTerrainTrait()
	{
		// A found trait is cached in extractingTrait; when none is found, null is stored and the
		// search runs again on the next call.
		if (extractingTrait != null)
		{
			return extractingTrait;
		}
		ParameterizedTrait found = GatherAllBuildingTraits().Find((ParameterizedTrait t) => t.trait is AffinityTerrain_BuildingTrait);
		extractingTrait = ((found == null) ? null : found.trait as AffinityTerrain_BuildingTrait);
		return extractingTrait;
	}
	protected void StopDelay(Action action)
	{
		// The stopped entry stays in delayedActions, so a later Delay with the same delegate
		// reuses it.
		if (delayedActions.ContainsKey(action))
		{
			delayedActions[action].Stop();
		}
	}
	protected void StopAllDelays()
	{
		foreach (KeyValuePair<Action, DelayedAction> kv in delayedActions)
		{
			kv.Value.Stop();
		}
		delayedActions.Clear();
	}
	protected void Delay(float seconds, Action action)
	{
		// Each Action delegate keys one reusable DelayedAction, so a repeat call updates seconds
		// and restarts it instead of adding a second timer.
		if (!delayedActions.ContainsKey(action))
		{
			delayedActions[action] = new DelayedAction();
			delayedActions[action].action = action;
		}
		delayedActions[action].seconds = seconds;
		delayedActions[action].Start();
	}
	public bool HasCreaturesEntered
	{
		get { return nCreaturesEntered > 0; }
	}
	public void OnCreatureEntered()
	{
        // Living effects switch on only when the count goes from 0 to 1.
        if (this is BuildingDwelling && nCreaturesEntered == 0)
		{
			ActivateLivingFXs(true);
		}
		nCreaturesEntered++;
	}
	public void OnCreatureExited()
	{
		nCreaturesEntered--;
		// The count is clamped at zero, so an unmatched exit cannot push it negative.
		if (nCreaturesEntered < 0)
		{
			nCreaturesEntered = 0;
		}
        if (this is BuildingDwelling && nCreaturesEntered <= 0)
		{
			ActivateLivingFXs(false);
		}
	}
	public void RegisterPendingModifications(HashSet<ResourceType> typesToRefresh)
	{
		// Every resource type from every spending and gaining list goes into the set, and the set
		// drops duplicates.
		for (int i = 0; i < SpendingResLists.Count; i++)
		{
			RegisterPendingModifications(SpendingResLists[i], typesToRefresh);
		}
		for (int j = 0; j < GainingResLists.Count; j++)
		{
			RegisterPendingModifications(GainingResLists[j], typesToRefresh);
		}
	}
	private void RegisterPendingModifications(WorkResList resList, HashSet<ResourceType> typesToRefresh)
	{
		for (int i = 0; i < resList.Resources.Count; i++)
		{
			Resource resource = resList.Resources[i];
			typesToRefresh.Add(resource.type);
		}
	}
	public int NeededWorkersFor(WorkAction action, int param = 0)
	{
		// Use takes the definition's minimum worker count, while other actions ask the buildings
		// handler for the logic matching param and this building.
		if (action == WorkAction.Use)
		{
			return definition.neededWorkersMin;
		}
		ActionLogic actionLogic = Game.I.buildingsHandler.GetActionLogic(action, param, this);
		return actionLogic.Definition.NeededWorkers;
	}
	public bool AcceptsTasks
	{
		get { return IsBuilt || IsRuined; }
	}
	public enum OccupySlotType
	{
		Front,
		Inner
	}

	public struct WorkResList
	{
		public WorkAction WorkAction;

		public List<Resource> Resources;
	}

	public bool NeedsRefresh { get; set; }

	public void CheckPausing()
	{
		// Only a building in the middle of a special action is rolled back.
		if (IsInMidSpecialAction)
		{
			TryRollbackCurrentAction(false);
		}
	}

	public bool FastTryPerform(WorkAction action)
	{
		ActionLogic actionLogic = ActionLogicFor(action);
		// The result is false without any attempt when there is no logic, or when it does not
		// support or could not perform the action.
		if (actionLogic == null || !actionLogic.SupportsAction(false) || !actionLogic.CouldPerform(false))
		{
			return false;
		}
		return actionLogic.TryPerform();
	}
}
