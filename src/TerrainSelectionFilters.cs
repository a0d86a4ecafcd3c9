/*
 * Decides which map terrains qualify for a selection by free-cell, village-distance, definition,
 * trait and supporting-building rules. Display name, icon name and sprite come from the first
 * non-empty list, checked in the order definitions, traits, buildings. ApplyFilters and GetFromAll
 * run the Filter helpers, each returning true to exclude a terrain. MatchesFilters is a separate
 * positive check on any selectable. It ignores distance and buildings, but lets a building with a
 * listed output resource stand in for a missing trait. ExtractDefinitions caches the definitions
 * the filters could match.
 */
using Cat;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

[System.Serializable]
public class TerrainSelectionFilters
{
	[Header("Filters")]
	public bool onlyFreeCells;

	public TerrainDefinition[] onlyOfDefinitions;
	public TerrainTrait[] onlyWithTraits;
	public ResourceType[] alsoConsiderBuildingsWithResources;
	public BuildingDefinition[] onlySupportingBuildings;
	public bool canPickFarFromVillage;

	/// <summary>
	/// Filled by the first ExtractDefinitions call, which uses isNull to see that it is still
	/// empty.
	/// </summary>
	Ref<List<TerrainDefinition>> extractedDefinitions;


	public string GetPrettyName(bool forceNoColor = false)
	{
		if (onlyOfDefinitions.HasElements())
		{
			return onlyOfDefinitions[0].GetPrettyName(forceNoColor);
		}
		else if (onlyWithTraits.HasElements())
		{
			return onlyWithTraits[0].GetPrettyName(forceNoColor);
		}
		else if (onlySupportingBuildings.HasElements())
		{
			return onlySupportingBuildings[0].GetPrettyName(forceNoColor);
		}
		else
		{
			return "TODO";
		}
	}
	public string IconName
	{
		get
		{
			if (onlyOfDefinitions.HasElements())
			{
				return onlyOfDefinitions[0].name;
			}
			else if (onlyWithTraits.HasElements())
			{
				// A trait name is cut at its first underscore, e.g. "forest_dense" gives icon
				// "forest".
				string traitName = onlyWithTraits[0].name;
				if (!traitName.Contains('_'))
				{
					return traitName;
				}
				else
				{
					return traitName.Split('_')[0];
				}
			}
			else if (onlySupportingBuildings.HasElements())
			{
				return onlySupportingBuildings[0].name;
			}
			else
			{
				return "TODO";
			}
		}
	}
	public Sprite SpecificIcon
	{
		get
		{
			if (onlyOfDefinitions.HasElements())
			{
				return onlyOfDefinitions[0].SpecificIcon;
			}
			else if (onlyWithTraits.HasElements())
			{
				return onlyWithTraits[0].SpecificIcon;
			}
			else if (onlySupportingBuildings.HasElements())
			{
				return onlySupportingBuildings[0].SpecificIcon;
			}
			else
			{
				return null;
			}
		}
	}


	/// <summary>
	/// Terrains whose definition is outer are always dropped. Each other terrain must pass every
	/// filter in this order. The input list is not modified.
	/// </summary>
	public List<MapTerrain> ApplyFilters(List<MapTerrain> list)
	{
		List<MapTerrain> result = new List<MapTerrain>();
		for (int i = 0; i < list.Count; i++)
		{
			MapTerrain t = list[i];
			if (!t.Definition.outer)
			{
				if (FilterFree(t))
				{
					continue;
				}
				if (FilterCloseToVillage(t))
				{
					continue;
				}
				if (FilterDefinitions(t))
				{
					continue;
				}
				if (FilterTraits(t))
				{
					continue;
				}
				if (FilterSupportingBuilding(onlySupportingBuildings, t))
				{
					continue;
				}
				result.Add(t);
			}
		}
		return result;
	}

	private bool FilterFree(MapTerrain t)
	{
		if (!onlyFreeCells)
		{
			return false;
		}
		return !t.IsFree();
	}
	/// <summary>
	/// Unless far picks are allowed, a negative distance is excluded, and so is any distance of 8
	/// or more. For example, 7 is kept and 8 is dropped.
	/// </summary>
	private bool FilterCloseToVillage(MapTerrain t)
	{
		if (canPickFarFromVillage)
		{
			return false;
		}
		if (t.DistFromVillage < 0)
		{
			return true;
		}
		return t.DistFromVillage >= 8;
	}
	/// <summary>
	/// When no definitions are listed, nothing is excluded. Otherwise the terrain must have at
	/// least one of them.
	/// </summary>
	private bool FilterDefinitions(MapTerrain t)
	{
		if (!onlyOfDefinitions.HasElements())
		{
			return false;
		}
		bool found = false;
		for (int i = 0; i < onlyOfDefinitions.Length; i++)
		{
			TerrainDefinition def = onlyOfDefinitions[i];
			if (t.HasDefinition(def))
			{
				found = true;
				break;
			}
		}
		return !found;
	}
	/// <summary>
	/// Static, so callers can pass their own building list. A terrain is kept if any building can
	/// be built there and has output resources with a valid value on it. That terrain must also
	/// have no spawned creatures and no additional definitions, and no neighbouring building may
	/// carry a requires-zero affinity trait.
	/// </summary>
	public static bool FilterSupportingBuilding(BuildingDefinition[] onlySupportingBuildings, MapTerrain t)
	{
		if (!onlySupportingBuildings.HasElements())
		{
			return false;
		}
		bool found = false;
		for (int i = 0; i < onlySupportingBuildings.Length; i++)
		{
			BuildingDefinition buildingDef = onlySupportingBuildings[i];
			if (!buildingDef.CanBuildOn(t))
			{
				continue;
			}
			if (!buildingDef.HasAnyOutputResources())
			{
				continue;
			}
			bool valid;
			buildingDef.GetOutputResourcesValue(t, out valid);
			if (!valid)
			{
				continue;
			}
			if (t.HasSpawnedCreatures)
			{
				continue;
			}
			if (t.additionalDefinitions.Count > 0)
			{
				continue;
			}

			bool bIsAOSupportable = false;
			List<Cell> neighbours = Game.I.mapController.GetNeighbourCells(t, SelectionGridTypeEnum.X, false, false);
			for (int j = 0; j < neighbours.Count; j++)
			{
				var nT = Game.I.mapController.GetTerrain(neighbours[j]);
				var building = nT.Building;
				if (building == null)
				{
					continue;
				}
				var traits = building.GatherAllBuildingTraits();
				for (int k = 0; k < traits.Count; k++)
				{
					AffinityBuilding_BuildingTrait aoTrait = traits[k].trait as AffinityBuilding_BuildingTrait;
					if (aoTrait != null)
					{
						if (aoTrait.IsType_RequiresZero())
						{
							bIsAOSupportable = true;
							// This break leaves only the trait loop. The remaining neighbours are
							// still scanned, but the outcome is already settled.
							break;
						}
					}
				}
			}
			if (bIsAOSupportable)
			{
				continue;
			}

			found = true;
			break;
		}
		return !found;
	}
	/// <summary>
	/// Same rule as FilterDefinitions, applied to traits.
	/// </summary>
	private bool FilterTraits(MapTerrain t)
	{
		if (!onlyWithTraits.HasElements())
		{
			return false;
		}
		bool found = false;
		for (int i = 0; i < onlyWithTraits.Length; i++)
		{
			TerrainTrait trait = onlyWithTraits[i];
			if (t.HasTrait(trait))
			{
				found = true;
				break;
			}
		}
		return !found;
	}

	/// <summary>
	/// Returns true on a match, the opposite sense of the Filter helpers.
	/// </summary>
	public bool MatchesFilters(ITerrainSelectable t)
	{
		if (onlyFreeCells && !t.IsFree)
		{
			return false;
		}
		if (onlyOfDefinitions.HasElements() && !t.HasAnyDefinition(onlyOfDefinitions))
		{
			return false;
		}
		if (onlyWithTraits.HasElements() && !t.HasAnyTrait(onlyWithTraits))
		{
			if (alsoConsiderBuildingsWithResources.HasElements())
			{
				// The building fallback treats the selectable as a MapTerrain.
				MapTerrain myTerrain = t as MapTerrain;
				bool buildingHasRes = false;
				foreach (var res in alsoConsiderBuildingsWithResources)
				{
					if (myTerrain.HasBuilding() && myTerrain.Building.HasOutputResource(res))
					{
						buildingHasRes = true;
						break;
					}
				}
				if (buildingHasRes)
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}


	public List<MapTerrain> GetFromAll()
	{
		// Only inner terrains are gathered, and the filters then run over them.
		List<MapTerrain> all = Game.I.mapController.GetAllInnerTerrains();
		return ApplyFilters(all);
	}

	/// <summary>
	/// Combines the listed definitions with every map definition that has any listed trait, so a
	/// definition in both sets appears twice. The result is cached, so later edits to the arrays
	/// are not reflected.
	/// </summary>
	public List<TerrainDefinition> ExtractDefinitions()
	{
		//this is easy because an OR is taken here (Any instead of All), but there is a potential slowdown
		// if there are a lot of terrains that qualify but it's always cached so who cares
		if (extractedDefinitions.isNull)
		{
			extractedDefinitions.reference = new List<TerrainDefinition>();
			if (onlyOfDefinitions.HasElements())
			{
				extractedDefinitions.reference.AddRange(onlyOfDefinitions);
			}
			if (onlyWithTraits.HasElements())
			{
				List<TerrainDefinition> allDefinitions = Game.I.mapController.GetAllTerrainDefinitions();
				for (int i = 0; i < allDefinitions.Count; i++)
				{
					TerrainDefinition definition = allDefinitions[i];
					for (int j = 0; j < onlyWithTraits.Length; j++)
					{
						TerrainTrait trait = onlyWithTraits[j];
						if (definition.HasTrait(trait))
						{
							extractedDefinitions.reference.Add(definition);
							break;
						}
					}
				}
			}
		}

		return extractedDefinitions.reference;
	}
}
