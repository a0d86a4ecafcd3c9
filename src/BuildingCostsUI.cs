/*
 * Drives a building cost panel. Initialise gathers a pool of ResourcePopUp children that show each
 * cost resource, an action counter shows turns or stages, and optional widgets show how many
 * workers are needed. Initialise must run before anything that reads costPopUps. SetDefinition
 * stores the definition that the Show*State methods read, together with the stage counts stored by
 * SetCurrentBuildStages. Every state method ends in ShowFeedback, which fills popups in list order
 * and hides the rest.
 */
using System;
using UnityEngine;

public class BuildingCostsUI : MonoBehaviour
{
	public ValuedIconUI actionUI;
	public ValuedIconUI plantDaysUI;
	public TraitGUI buildableOnTrait;
	public Transform costPopUpsDummyTr;
	public UnityEngine.UI.Image costBG;
	private ResourcePopUp[] costPopUps;
	public ValuedIconUI workersNeeded;
	public WorkGearUI workGearUI;
	[Tooltip("Set this only if you need 2 states for cost resources. shown if cost == 0, else costPopUpsDummy is shown")]
	public Transform noCostTr;

	public bool checkResourcesAvailable;
	public bool withSign;
	private BuildingDefinition bDef;
	private int stagesLeft;
	private int maxStages;


	public void Initialise()
	{
		if (workGearUI != null)
		{
			workGearUI.Initialise();
		}
		// Passing true also collects inactive children, so popups that start hidden still join the
		// pool.
		costPopUps = costPopUpsDummyTr.GetComponentsInChildren<ResourcePopUp>(true);
		for (int i = 0; i < costPopUps.Length; i++)
		{
			costPopUps[i].showMax = true;
		}
	}

	public void SetDefinition(BuildingDefinition bDef, bool skipBuildableTrait = false)
	{
		this.bDef = bDef;
		ShowCostResources(bDef, false);
		SetActionNumber(bDef.MaxBuildingStages, bDef.IsPlanted);
		if (workGearUI != null)
		{
			workGearUI.SetWorkersNeeded(bDef.BuildWorkersNumber, bDef.BuildWorkersNumber, bDef.BuildWorkerDef);
		}
		if (!skipBuildableTrait && ObjectUtils.NotNull(buildableOnTrait))
		{
			buildableOnTrait.SetTrait(bDef.buildableTrait.DefaultParameterized);
		}
	}

	private void SetActionNumber(int n, bool separateForPlanting = false)
	{
		if (ObjectUtils.IsNull(actionUI))
		{
			return;
		}
		// A zero or negative count hides the counter, but the number is still written to it.
		actionUI.Show(n > 0);
		actionUI.SetNumber(n);
		if (plantDaysUI != null)
		{
			plantDaysUI.Show(false);
		}
	}

	private void ShowCostResources(BuildingDefinition def, bool positiveSign)
	{
		ShowCostResources(def.buildCost, positiveSign);
	}

	private void ShowCostResources(System.Collections.Generic.List<Resource> resources, bool positiveSign)
	{
		// With noCostTr assigned, the popup container stays active and noCostTr shows only when
		// the list is empty. Without it, the container itself is switched off when there is no
		// cost.
		bool hasCost = resources.HasElements();
		if (noCostTr != null)
		{
			noCostTr.SetActive(!hasCost);
			costPopUpsDummyTr.SetActive(true);
		}
		else
		{
			costPopUpsDummyTr.SetActive(hasCost);
		}
		int shownCount = 0;
		if (hasCost)
		{
			for (int i = 0; i < resources.Count; i++)
			{
				Resource r = resources[i];
				// The pool size caps how many resources appear. With 3 popups and 4 cost
				// resources, the first 3 are shown, a warning is logged and the 4th is dropped.
				if (shownCount >= this.costPopUps.Length)
				{
					Cat.Debug.LogWarning(string.Format("WARNING: we have buildings that need more than {0} resources as a cost but not enough UIs", this.costPopUps.Length));
					break;
				}
				ResourcePopUp resourcePopUp;
				if (shownCount < this.costPopUps.Length)
				{
					resourcePopUp = this.costPopUps[shownCount];
					resourcePopUp.Show();
				}
				else
				{
					resourcePopUp = this.costPopUps[shownCount];
				}
				resourcePopUp.showMax = true;
				resourcePopUp.prependSign = withSign;
				// Values are shown as multipliers only when signs are shown and the global config
				// treats bonuses as multipliers.
				resourcePopUp.multiplier = withSign && GConfig.I.bonusesAreMultipliers;
				resourcePopUp.Set(r, null);
				if (ObjectUtils.NotNull(resourcePopUp.signIcon))
				{
					resourcePopUp.signIcon.enabled = positiveSign;
				}
				resourcePopUp.ConnectToAgepedia(r.type, InfoType.Name);
				// Affordability is checked only for costs (not gains) and only when
				// checkResourcesAvailable is set. Every other case is marked available.
				if (this.checkResourcesAvailable && !positiveSign)
				{
					bool cannotPay = !Game.I.resourcesHandler.CanPayFor(r);
					resourcePopUp.SetAvailabilityState(!cannotPay);
				}
				else
				{
					resourcePopUp.SetAvailabilityState(true);
				}
				shownCount++;
			}
		}
		// Popups past the last filled one are hidden and their sign icons cleared, so entries left
		// from an earlier, longer list do not linger.
		for (int j = shownCount; j < costPopUps.Length; j++)
		{
			costPopUps[j].Hide();
			if (ObjectUtils.NotNull(costPopUps[j].signIcon))
			{
				costPopUps[j].signIcon.enabled = false;
			}
		}
	}

	public void HideCostResources()
	{
		costPopUpsDummyTr.SetActive(false);
		for (int i = 0; i < costPopUps.Length; i++)
		{
			costPopUps[i].Hide();
		}
	}

	/// <summary>
	/// Every visible popup whose resource type matches is pulsed, so duplicates of one type all
	/// flash.
	/// </summary>
	public void PulseCostResource(Resource r)
	{
		for (int i = 0; i < this.costPopUps.Length; i++)
		{
			ResourcePopUp resourcePopUp = this.costPopUps[i];
			if (resourcePopUp.IsShown() && resourcePopUp.ResourceType == r.type)
			{
				resourcePopUp.PulseError();
			}
		}
	}

	/// <summary>
	/// These values are only stored. ShowPlannedState, ShowWIPState, ShowRepairingState and the
	/// fallback in ShowActionState read them later, so call this first.
	/// </summary>
	public void SetCurrentBuildStages(int maxStages, int stagesLeft)
	{
		this.stagesLeft = stagesLeft;
		this.maxStages = maxStages;
	}

	public void ShowFeedback(System.Collections.Generic.List<Resource> resources, bool positiveSign, Sprite actionIcon, int actionNumber, int nWorkers = 0, bool checkResourcesAvailable = true)
	{
		// This overwrites the field, so the setting also applies to later calls such as
		// SetDefinition.
		this.checkResourcesAvailable = checkResourcesAvailable;
		ShowCostResources(resources, positiveSign);
		SetActionNumber(actionNumber);
		if (ObjectUtils.NotNull(workersNeeded))
		{
			// The widget shows for one or more workers, but its text shows only for two or more,
			// so a single worker appears as the icon alone.
			workersNeeded.SetActive(nWorkers > 0);
			workersNeeded.textUI.SetActive(nWorkers > 1);
			workersNeeded.SetNumber(nWorkers);
		}
	}

	public void ShowPlannedState()
	{
		ShowFeedback(bDef.buildCost, false, SpritesHandler.Instance.buildingActionIcon, maxStages);
	}

	public void ShowDamagedState(Building b)
	{
		ShowFeedback(null, false, SpritesHandler.Instance.hitpointsActionIcon, b.CurrentDamage);
	}

	public void ShowWIPState()
	{
		ShowFeedback(null, false, SpritesHandler.Instance.GetIcon(bDef.BuildAction), stagesLeft);
	}

	public void ShowRuinsClearingState()
	{
		// Dismantling resources are shown with a positive sign as a gain, with a fixed action
		// count of 1.
		ShowFeedback(bDef.DismantlingResources, true, SpritesHandler.Instance.dismantlingActionIcon, 1, 0, true);
	}

	public void ShowRepairingState()
	{
		ShowFeedback(bDef.RepairingResources, false, SpritesHandler.Instance.repairingActionIcon, stagesLeft, 0, true);
	}

	public void ShowActionState(ActionChoice actionChoice, Building b, bool showCurrent)
	{
		if (ActionChoice.VERBOSE_ASSIGN_ACTIONS)
		{
			Debug.LogError(string.Format("Show Action {0} on {1} with GED {2}", actionChoice.action, b.name, actionChoice.ged));
		}
		System.Collections.Generic.List<Resource> list = new System.Collections.Generic.List<Resource>();
		bool actionIsGain = false;
		int actionNumber = 0;
		int nWorkers = 0;
		ActionLogic actionLogic = b.ActionLogicFor(actionChoice.action, actionChoice.param);
		if (actionLogic != null)
		{
			ActionCost actionCost = actionLogic.Cost(true);
			// The current view takes the building's remaining turns, and a preview takes the full
			// turn cost. Build actions replace either with the stages left to build.
			actionNumber = (showCurrent ? b.ActionChoice.remainingTurns : actionCost.Turns);
			if (actionChoice.action.IsBuildAction())
			{
				actionNumber = b.StagesLeftToBuild;
			}
			// Example: a 4-turn cost with 2 turns remaining counts as started, so the current view
			// lists no resources.
			bool actionStarted = actionNumber < actionCost.Turns;
			actionIsGain = actionLogic.IsGainAction;
			if (!showCurrent || !actionStarted)
			{
				list.AddRange(actionCost.Resources);
			}
			// Workers needed only to start are dropped from the current view once the action has
			// started.
			if (showCurrent && actionLogic.Definition.NeededWorkersOnlyToStart && actionStarted)
			{
				nWorkers = 0;
			}
			else
			{
				nWorkers = actionLogic.Definition.NeededWorkers;
			}
		}
		else
		{
			// Without action logic, only Plant, Build and Rebuild are handled. They list the build
			// cost only while the building is planned, and any other action throws.
			switch (actionChoice.action)
			{
			case WorkAction.Plant:
			case WorkAction.Build:
				if (b.IsState(BuildingState.Planned))
				{
					list.AddRange(bDef.buildCost);
				}
				actionNumber = stagesLeft;
				nWorkers = 0;
				break;
			case WorkAction.Rebuild:
				if (b.IsState(BuildingState.Planned))
				{
					list.AddRange(bDef.buildCost);
				}
				actionNumber = stagesLeft;
				nWorkers = 0;
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		// Availability is checked only in the preview (showCurrent false).
		ShowFeedback(list, actionIsGain, actionChoice.Icon, actionNumber, nWorkers, !showCurrent);
	}
}
