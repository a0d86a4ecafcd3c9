/*
 * Loads every expansion definition once in Initialise, which must run before NExpansions or
 * GetAllExpansionDefinitions.
 */
using Cat;
using System.Collections.Generic;
using UnityEngine;

public class ExpansionController : MonoBehaviour
{
	List<ExpansionDefinition> allExpansionDefs;

	public void Initialise()
	{
		allExpansionDefs = DataLoader.LoadAllExpansionDefinitions(false);
	}

	public int NExpansions => allExpansionDefs.Count;

	public List<ExpansionDefinition> GetAllExpansionDefinitions()
	{
		// Callers get a copy, so adding or removing entries leaves the stored list untouched.
		return new List<ExpansionDefinition>(allExpansionDefs);
	}
}
