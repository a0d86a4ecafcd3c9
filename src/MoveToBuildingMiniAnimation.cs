/*
 * Picks one building by the configured rule and sends every event creature in front of it, with
 * orders 0.2 seconds apart. The closest-building rules measure from the first creature, and Home
 * and WorkBuilding also use the first creature's buildings. The chosen building can be kept in
 * data as the shared target, and DwellingWithSpace replaces data.selectedBuildings with a list
 * holding just that building.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MoveToBuildingMiniAnimation : AbstractMiniAnimation
{
	public enum MoveChoice
	{
		FirstTarget,
		DwellingWithSpace,
		WithTrait,
		Home,
		WithDefinition,
		WithFilters,
		SelectedBuilding,
		WorkBuilding
	}

	public MoveChoice moveChoice;

	public bool waitForEnd = true;
	public BuildingDefinition bDef;
	public BuildingTrait trait;
	public BuildingSelectionFilters buildingFilters;
    public bool checkUpgradesToo = true;
    public bool keepAsSharedTarget;
    public int SelectedBuildingIndex;

	/// <summary>
	/// In the editor, objects in a scene under a StartSequenceGeneralAnimation are renamed after
	/// the choice, plus the definition, trait or filter name for those three choices.
	/// </summary>
	private void OnValidate()
	{
		if (!gameObject.scene.IsValid())
			return;
		if (GetComponentInParent<StartSequenceGeneralAnimation>() == null)
			return;
		name = "MoveTo_" + moveChoice.ToString();
		switch (moveChoice)
		{
			case MoveChoice.WithDefinition:
				name += "_" + bDef.name;
				return;
			case MoveChoice.WithTrait:

				name += "_" + trait.name;
				return;
			case MoveChoice.WithFilters:
				name += "_" + buildingFilters.GetPrettyName();
				return;
		}
	}

	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		foreach (var creature in creatures)
		{
			creature.ClearPauseLogic();
		}

		Building targetBuilding = null;
		switch (moveChoice)
		{
			case MoveChoice.DwellingWithSpace:
				targetBuilding = Game.I.buildingsHandler.GetRandomPipDwelling();
				data.selectedBuildings = new System.Collections.Generic.List<Building>
					{
						targetBuilding
					};
				break;
			case MoveChoice.FirstTarget:
				targetBuilding = targets[0] as Building;
				break;
			case MoveChoice.WithTrait:
				// Overwrites the serialized buildingFilters field with a filter for this single
				// trait.
				buildingFilters = new BuildingSelectionFilters
				{
					onlyWithTraits = new[] {trait}
				};
				
				targetBuilding =
					Game.I.buildingsHandler.GetClosestBuilding(creatures[0].transform.position, buildingFilters.GetFromAll());
				break;
			case MoveChoice.WithDefinition:
				buildingFilters = new BuildingSelectionFilters
				{
					onlyOfDefinitions = new BuildingDefinition[1] {bDef},
                    checkUpgradesToo = checkUpgradesToo
                };
				targetBuilding =
					Game.I.buildingsHandler.GetClosestBuilding(creatures[0].transform.position, buildingFilters.GetFromAll());
				break;
			case MoveChoice.Home:
				targetBuilding = creatures[0].homeBuilding;
				if (targetBuilding == null)
				{
					// A creature without a home goes to a random pip dwelling instead.
					targetBuilding = Game.I.buildingsHandler.GetRandomPipDwelling(false);
				}
				break;
			case MoveChoice.WithFilters:
				targetBuilding =
					Game.I.buildingsHandler.GetClosestBuilding(creatures[0].transform.position, buildingFilters.GetFromAll());
				break;
			case MoveChoice.SelectedBuilding:
				targetBuilding = data.selectedBuildings[SelectedBuildingIndex];
				break;
			case MoveChoice.WorkBuilding:
				targetBuilding = (creatures[0] as Pipo).WorkingBuilding;
				break;
		}

		if (keepAsSharedTarget)
		{
			// Stores null when no building was found, so later shared-target steps see none.
			data.sharedTargetGO = targetBuilding != null ? targetBuilding.gameObject : null;
		}

		for (int i = 0; i < creatures.Count; i++)
		{
			// With three creatures Count / 2 is 1, so deltaV runs -1, 0, 1 and the value passed,
			// deltaV + i, is -1, 1, 3.
			int deltaV = i - creatures.Count / 2;
			creatures[i].Do_TravelInFrontOfBuilding(targetBuilding, deltaV + i);
			yield return new UnityEngine.WaitForSeconds(0.2f);
		}

		if (waitForEnd)
		{
			yield return CreaturesHandler.AnyCreatureIsStillMovingCO(creatures);
		}
	}
}
