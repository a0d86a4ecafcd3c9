/*
 * Queries the global trait list held by GameElementDefinition, either testing whether any entry's
 * trait matches a type or logic ID, or summing the ValueDyn of every matching entry. Each method
 * scans the whole list from the start on every call.
 */
using FullInspector;
using UnityEngine;

public static class GTH
{
	public static bool HasGlobalTrait<T>()
	{
		// Stops at the first entry whose trait is a T; an empty list yields false.
		for (int i = 0; i < GameElementDefinition.GlobalTraits.Count; i++)
			if (GameElementDefinition.GlobalTraits[i].trait is T)
				return true;
		return false;
	}

	public static bool HasGlobalTrait(ParametericLogicID id)
	{
		for (int i = 0; i < GameElementDefinition.GlobalTraits.Count; i++)
			if (GameElementDefinition.GlobalTraits[i].trait is ParametericLogicTrait trait)
			{
				if (trait.LogicID == id)
					return true;
			}
		return false;
	}
	
	
	
	public static int ValueFromGlobalTrait<T>()
	{
		int valueSum = 0;
		for (int i = 0; i < GameElementDefinition.GlobalTraits.Count; i++)
		{
			ParameterizedTrait parameterizedTrait = GameElementDefinition.GlobalTraits[i];
			if (parameterizedTrait.trait is T)
			{
				// Every matching entry adds its value, so two matching entries worth 3 and 4 give
				// 7, and no match gives 0.
				valueSum += parameterizedTrait.ValueDyn;
			}
		}

		return valueSum;
	}

	public static int ValueFromGlobalTrait(ParametericLogicID id)
	{
		int valueSum = 0;
		for (int i = 0; i < GameElementDefinition.GlobalTraits.Count; i++)
		{
			ParameterizedTrait parameterizedTrait = GameElementDefinition.GlobalTraits[i];
			// Only ParametericLogicTrait entries carry a LogicID; entries with any other trait are
			// skipped.
			if (parameterizedTrait.trait is ParametericLogicTrait)
			{
				if ((parameterizedTrait.trait as ParametericLogicTrait).LogicID == id)
					valueSum += parameterizedTrait.ValueDyn;
			}
		}

		return valueSum;
	}
}
