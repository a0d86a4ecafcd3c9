/*
 * Trait definitions are collected, and the building traits are folded in order into one rounded
 * output amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class TraitsModifier<T> where T : TraitDefinition
{
	protected List<T> traits = new List<T>();

	public void Clear()
	{
		traits.Clear();
	}

	public void Add(T trait)
	{
		traits.Add(trait);
	}
}

public class BuildingTraitModifier : TraitsModifier<BuildingTrait>
{
	public int GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition, MapTerrain terrain)
	{
		for (int i = 0; i < traits.Count; i++)
		{
			BuildingTrait buildingTrait = traits[i];
			bool needsCheckOutputAtAll;
			value = buildingTrait.GetOutputResourcesValue(resType, value, buildingDefinition, terrain, out needsCheckOutputAtAll);
			// A required trait that fails its check returns 0 at once and skips the later traits;
			// otherwise, for example, 3.4 rounds to 3.
			if (buildingTrait.RequiredForAnyOutputAtAll_CheckBuildable && !needsCheckOutputAtAll)
			{
				return 0;
			}
		}
		return Mathf.RoundToInt(value);
	}
}
