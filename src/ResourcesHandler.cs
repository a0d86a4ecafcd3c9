/*
 * Keeps the player's stock of every resource type, one container per loaded type, and answers
 * cost, reservation, gain and cap queries against that stock. The static LoadDataCO coroutine
 * fills the shared definition list, the name and trait lookups and the per-ID extra data, and must
 * finish before Initialise builds the containers from them. New-game setup, clearing and daily
 * resets then act on those containers. Many query and spend methods first follow a juxtaposing
 * redirect stored in the per-ID extra data, so one type can stand in for another. A pool cap taken
 * from activable buildings and traits limits pool resources and drives the over-cap list and the
 * dissipation coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;
using GameEvents;

public class ResourcesHandler : MonoBehaviour, IClearable
{
	/// <summary>
	/// The indexer throws KeyNotFoundException for an ID that LoadDataCO did not register.
	/// </summary>
	public ResourceType.SaveData AData(ResourceType def)
	{
		return additionalResourceDefData[def.ID];
	}

	public int NResourceTypes
	{
		get { return allResourceDefinitions.Count; }
	}

	/// <summary>
	/// ToArray builds a new array on every call, so callers may keep or reorder it without touching
	/// the dictionary.
	/// </summary>
	public ResourcesContainer[] ResourceContainers
	{
		get { return resourceContainers.Values.ToArray(); }
	}

	/// <summary>
	/// Sums Available over pool resources only; ThisTurnTotalResources sums CurrentWithoutAdded
	/// instead, so the two totals differ by whatever the containers count as added.
	/// </summary>
	public int NextTurnTotalResources
	{
		get
		{
			var value = 0;
			foreach (var c in resourceContainers.Values) if (c.ResourceType.CountsAsPoolResource) value += c.Available;
			return value;
		}
	}

	public int ThisTurnTotalResources
	{
		get
		{
			var value = 0;
			foreach (var c in resourceContainers.Values) if (c.ResourceType.CountsAsPoolResource) value += c.CurrentWithoutAdded;
			return value;
		}
	}

	/// <summary>
	/// The floor is MIN_CAP unless an elder trait replaces it, and that trait can raise or lower
	/// the floor. With no activable buildings the floor is returned directly. Otherwise the
	/// building caps plus the global storage modifier are summed and never fall below the floor.
	/// Example: floor 30, building caps 10 and 15, storage +3 gives 28, so 30 is returned.
	/// </summary>
	public int CurrentResourceCap
	{
		get
		{
			var minCap = MIN_CAP;
			if (Game.I.elderDefinitionHandler.TryGetTrait<ResourceCapElderTrait>(out var trait)) minCap = trait.Value;
			if (Game.I.buildingsHandler.ActivableBuildings().Count <= 0) return minCap;
			var count = 0;
			var activable = Game.I.buildingsHandler.ActivableBuildings();
			for (var i = 0; i < activable.Count; i++)
			{
				var building = activable[i];
				count += building.definition.ActualResourceCap;
			}

			count += GameElementDefinition.ValueFromGlobalTraits<StorageModifier_BuildingTrait>();
			return Mathf.Max(minCap, count);
		}
	}

	/// <summary>
	/// Scale types bypass the cap, and without a shared cap the plain sum is returned.
	/// </summary>
	public int CheckAgainstCap(int prevValue, int addedValue, ResourceType resType)
	{
		if (resType.IsScale) return prevValue + addedValue;

		// With a shared cap the addition is cut to the space left across all pool resources this
		// turn. If the pool is already over the cap, left is negative and the result drops below
		// prevValue, down to zero at the most. Example: cap 30, total 28, prev 4, added 5 gives 4 + 2 = 6.
		if (ResourcesPoolGui.CAP_SHARED_AMONG_RESOURCES)
		{
			var totalResources = Game.I.resourcesHandler.ThisTurnTotalResources;
			var left = Game.I.resourcesHandler.CurrentResourceCap - totalResources;
			addedValue = Mathf.Max(Mathf.Min(addedValue, left), -prevValue);
		}

		return prevValue + addedValue;
	}

	/// <summary>
	/// The returned list is the reused overCapCache, cleared on each call, so an earlier result
	/// changes under a caller that kept it. Each pool type is compared alone against the cap, and
	/// only when its Available is at least MIN_CAP. Example: a trait floor of 20 and no buildings
	/// gives cap 20, yet Available 25 is not listed because 25 &lt; 30.
	/// </summary>
	public List<ResourceType> WillGoOverCap()
	{
		overCapCache.Clear();
		var cap = CurrentResourceCap;
		foreach (var resType in resourceContainers.Keys)
			if (resType.CountsAsPoolResource)
			{
				var cur = resourceContainers[resType].Available;
				if (cur >= MIN_CAP)
					if (cur - cap > 0)
						overCapCache.Add(resType);
			}


		return overCapCache;
	}

	/// <summary>
	/// Returns the static list itself, so changing it changes the definitions every handler shares.
	/// </summary>
	public List<ResourceType> GetAllResourceTypes()
	{
		return allResourceDefinitions;
	}

	public List<ResourceType> GetResourceTypesByTrait(ResourceTrait trait)
	{
		return allResourceDefinitions.LWhere(x => x.HasTrait(trait));
	}

	/// <summary>
	/// Linear scan returning the first definition with this ID, or null when there is none.
	/// </summary>
	public ResourceType GetResourceTypeByID(int id)
	{
		foreach (var resourceDefinition in allResourceDefinitions)
			if (resourceDefinition.ID == id)
				return resourceDefinition;

		return null;
	}
	
	/// <summary>
	/// Keys are the definition names exactly as loaded, so this lookup is case-sensitive, unlike
	/// GetTraitByName.
	/// </summary>
	public ResourceType GetResourceTypeByName(string name)
	{
		return resTypeCache.SafeGet(name);
	}

	public ResourceType GetDefinitionByID(int ID)
	{
		for (var i = 0; i < allResourceDefinitions.Count; i++)
		{
			var resourceDefinition = allResourceDefinitions[i];
			if (resourceDefinition.ID == ID) return resourceDefinition;
		}

		return null;
	}

	/// <summary>
	/// Only types with positive Available are candidates, and creature types are left out unless
	/// considerDynamics is set. When nothing qualifies, an error is logged and null is returned.
	/// </summary>
	public ResourceType GetRandomResourceTypeFromCurrent(bool considerDynamics)
	{
		var resourcesWithValue = new List<ResourceType>();
		foreach (var kv in resourceContainers)
			if (considerDynamics || !kv.Value.ResourceType.IsCreature)
				if (kv.Value.Available > 0)
					resourcesWithValue.Add(kv.Value.ResourceType);

		if (resourcesWithValue.Count == 0)
		{
			Debug.LogError("NO AVAILABLE RESOURCES!");
			return null;
		}

		return RandomUtilities.ChooseOne(resourcesWithValue, true);
	}

	/// <summary>
	/// Building gains count only when spendOnCommit is set. Each gaining entry and each special
	/// elder entry adds its max when its type, after Juxtaposing(), has the requested ID. Scale
	/// types can then add the gem value of the scale delta, so without spendOnCommit only that gem
	/// part can be non-zero.
	/// </summary>
	public float GetNextTurnGain(ResourceType type)
	{
		var value = 0f;

		var spendOnCommit = GConfig.I.spendOnCommit;
		var buildings = Game.I.buildingsHandler.AllBuildings();
		for (var idx = 0; idx < buildings.Count; idx++)
		{
			var building = buildings[idx];
			if (spendOnCommit)
			{
				for (var i = 0; i < building.GainingResLists.Count; i++)
				{
					var lists = building.GainingResLists[i];
					for (var j = 0; j < lists.Resources.Count; j++)
					{
						var res = lists.Resources[j];
						if (res.type.Juxtaposing().ID == type.ID) value += res.max;
					}
				}

				for (var i = 0; i < building.SpecialElderGeneratedResources.Count; i++)
				{
					var lists = building.SpecialElderGeneratedResources[i];
					for (var j = 0; j < lists.Resources.Count; j++)
					{
						var res = lists.Resources[j];
						if (res.type.Juxtaposing().ID == type.ID) value += res.max;
					}
				}
			}
		}
		
		if (ScalesHandler.ATTACK_GEMS_PRODUCED_BY_THREAT && type.IsScale)
		{
			var deltaInfo = Game.I.scalesHandlerGUI.GetScaleDeltaForGem(type);
			if (deltaInfo.Scale != null)
			{
				value += Game.I.scalesHandler.GetTotGemValue(deltaInfo.Scale, deltaInfo.Lowering, true);
			}
		}

		return value;
	}

	/// <summary>
	/// The result is zero or negative, because costs are subtracted. A redirected type reports its
	/// target's cost. With spendOnCommit, every building's spending lists and the food cost count.
	/// Otherwise only activated activable buildings' inputs count. Example: spends of 3 and 2 plus
	/// a food cost of 1 give -6.
	/// </summary>
	public int GetThisTurnCost(ResourceType type)
	{
		if (HasJuxtaposing(type, out var juxtType))
		{
			return GetThisTurnCost(juxtType);
		}
		
		
		if (GConfig.I.spendOnCommit)
		{
			var value = 0;
			var buildings = Game.I.buildingsHandler.AllBuildings();
			for (var idx = 0; idx < buildings.Count; idx++)
			{
				var building = buildings[idx];
				for (var i = 0; i < building.SpendingResLists.Count; i++)
				{
					var lists = building.SpendingResLists[i];
					for (var j = 0; j < lists.Resources.Count; j++)
					{
						var res = lists.Resources[j];
						if (res.type.ID == type.ID) value -= res.max;
					}
				}
			}
			value -= Game.I.buildingsHandler.FoodCostFor(type);
			return value;
		}
		else
		{
			var active = 0;
			var buildings = Game.I.buildingsHandler.ActivableBuildings();
			for (var idx = 0; idx < buildings.Count; idx++)
			{
				var building = buildings[idx];
				if (building.Activated)
				{
					for (var j = 0; j < building.inputResources.Length; j++)
					{
						var res = building.inputResources[j];
						if (res.type == type) active -= res.max;
					}
				}
			}

			return active;
		}
	}

	/// <summary>
	/// Each output max is divided by the current exchange's stage count using integer division, so
	/// a max of 5 over 2 stages adds 2. Only buildings in the given list that have exchanges count.
	/// </summary>
	public int GetAverageGain(ResourceType type, List<Building> buildings)
	{
		var value = 0;

		for (var idx = 0; idx < buildings.Count; idx++)
		{
			var building = buildings[idx];
			if (building.definition.HasExchanges)
			{
				var n = building.CurrentExchange.nProductionStages;
				for (var j = 0; j < building.outputResources.Length; j++)
				{
					var res = building.outputResources[j];
					if (res.type == type) value += res.max / n;
				}
			}
		}

		return value;
	}

	/// <summary>
	/// A coroutine cannot return a value, so each loader fills the reference of the holder it is
	/// passed, and the results are read after the yield. Traits are keyed in lower case. Definition
	/// names go into the static name cache with Dictionary.Add, which throws when a name is already
	/// present. Each ID gets a fresh default SaveData.
	/// </summary>
	public static IEnumerator LoadDataCO()
	{
		allResourceTraits = new Dictionary<string, ResourceTrait>();
		var tempTraits = new Pointer<List<ResourceTrait>>();
		yield return DataLoader.LoadAllResourceTraitsCO(tempTraits);
		for (int i = 0; i < tempTraits.reference.Count; i++)
		{
			ResourceTrait trait = tempTraits.reference[i];
			allResourceTraits[trait.name.ToLower()] = trait;
		}

		var tempResourceDefs = new Pointer<List<ResourceType>>();
		yield return DataLoader.LoadAllResourceDefinitionsCO(tempResourceDefs);

		allResourceDefinitions = tempResourceDefs.reference;

		for (int i = 0; i < allResourceDefinitions.Count; i++)
		{
			var def = allResourceDefinitions[i];
			resTypeCache.Add(def.name, def);
		}

		additionalResourceDefData = new Dictionary<int, ResourceType.SaveData>();
		for (var i = 0; i < allResourceDefinitions.Count; i++)
		{
			var def = allResourceDefinitions[i];
			additionalResourceDefData[def.ID] = new ResourceType.SaveData();
		}
	}

	
	/// <summary>
	/// Replaces the whole container map with one new container per loaded definition, so it needs
	/// LoadDataCO to have run and drops any earlier counts.
	/// </summary>
	public void Initialise()
	{
		resourceContainers = new Dictionary<ResourceType, ResourcesContainer>();
		for (int i = 0; i < allResourceDefinitions.Count; i++)
		{
			ResourceType r = allResourceDefinitions[i];
			resourceContainers[r] = new ResourcesContainer(r);
		}
	}

	/// <summary>
	/// Starting entries come from the config plus any elder traits. An entry of the FoodBasic type
	/// is then retyped to a food-trait output of a known building. Each retype leaves one FoodBasic
	/// entry fewer, so later buildings can retype the next one. If no entry ends up with the food
	/// trait, one FoodBasic entry falls back to the type named Berries.
	/// </summary>
	public void InitialiseNewGameStart()
	{
		var starting = new List<Resource>();
		var startingResources = PConfig.I.StartingResources.Get();
		for (int i = 0; i < startingResources.Count; i++)
		{
			GameElementDefinitionPair pair = startingResources[i];
			var res = new Resource(pair.def as ResourceType, pair.number);
			starting.Add(res);
		}

		foreach(var trait in Game.I.elderDefinitionHandler.GetTraitsFast<StartResourcesElderTrait>())
		{
			var startResources = ((StartResourcesElderTrait) trait).Resources;
			foreach (var resource in startResources) starting.Add(new Resource(resource.type, resource.max));
		}


		ResourceType foodResType = Game.I.resourcesHandler.GetResourceTypeByName("FoodBasic");
		var foodTrait = GetTraitByName("FoodBasic");
		
		
		
		
		var known = Game.I.researchHandler.GetKnownBuildings();
		for (int i = 0; i < known.Count; i++)
		{
			var building = known[i];
			List<Resource> outputs = building.GetOutputsFromAllExchanges();
			for (int j = 0; j < outputs.Count; j++)
			{
				Resource resource = outputs[j];
				if (resource.type.HasTrait(foodTrait))
				{
					Resource startingTypeToDefineAsFood =
						starting.FirstOrDefault(r => r.type == foodResType);
					if (startingTypeToDefineAsFood != null)
					{
						startingTypeToDefineAsFood.type = resource.type;
						// Only the inner loop over this building's outputs ends here, so the next
						// known building can still retype another FoodBasic entry.
						break;
					}
				}
			}
		}

		if (starting.Count(r => r.type.HasTrait(foodTrait)) == 0)
		{
			Resource startingTypeToDefineAsFood =
				starting.FirstOrDefault(r => r.type == foodResType);
			if (startingTypeToDefineAsFood != null)
			{
				ResourceType fallback = Game.I.resourcesHandler.GetResourceTypeByName("Berries");
				startingTypeToDefineAsFood.type = fallback;
			}
		}
		
		
		for (var i = 0; i < starting.Count; i++)
		{
			var resource = starting[i];
			// Add skips resources whose current value is 0, so each entry is raised to its maximum
			// first or it would be dropped.
			resource.SetToMaximum();
			if (DEBUG_CHANGES) Debug.Log($"Adding starting resource: {resource}");
			Add(resource);
		}
	}

	/// <summary>
	/// Trait lists and food flags live on the static definitions, which are shared across games, so
	/// they are reset here along with the containers.
	/// </summary>
	public void Clear()
	{
		foreach (var type in resourceContainers.Keys) resourceContainers[type].Clear();

		var all = GetAllResourceTypes();
		for (int i = 0; i < all.Count; i++)
		{
			ResourceType toClear = all[i];
			toClear.ClearToDefaultTraits();
			toClear.DisabledAsFood_Pips = false;
			toClear.DisabledAsFood_Creatures = false;
		}
	}

	/// <summary>
	/// The pip type is emptied every day. On load, pending additions are taken back out of current
	/// and added and reserved are zeroed. Example: current 12 with added 5 becomes 7. A negative
	/// current is only reset to zero for scale types; other types keep it with a warning. Without
	/// loading, each container's ClearToday runs instead.
	/// </summary>
	public void ResetResourcesDaily(bool loading)
	{
		foreach (var type in resourceContainers.Keys)
			if (type == pipResourceType)
			{
				resourceContainers[type].Clear();
			}
			else
			{
				if (loading)
				{
					if (ResourcesContainer.ALL_VERBOSE && resourceContainers[type].saveData.currentValue > 0)
						Cat.Debug.LogError(
							$"Loaded Resource: {type.name} Current {resourceContainers[type].saveData.currentValue}, Reserved {resourceContainers[type].saveData.reservedValue}, Added {resourceContainers[type].saveData.addedValue} Available {resourceContainers[type].Available}");
					resourceContainers[type].saveData.currentValue -= resourceContainers[type].saveData.addedValue;
					resourceContainers[type].saveData.addedValue = 0;
					resourceContainers[type].saveData.reservedValue = 0;
					if (ResourcesContainer.ALL_VERBOSE && resourceContainers[type].saveData.currentValue > 0)
					{
						Cat.Debug.LogError($"Current revised: {type.name} {resourceContainers[type].saveData.currentValue}");
						Cat.Debug.LogError(
							$"Post Revised: {type.name} Current {resourceContainers[type].saveData.currentValue}, Reserved {resourceContainers[type].saveData.reservedValue}, Added {resourceContainers[type].saveData.addedValue} Available {resourceContainers[type].Available}");
					}


					if (resourceContainers[type].saveData.currentValue < 0)
					{
						Cat.Debug.LogWarning(
							$"Current {type.name} loaded as {resourceContainers[type].saveData.currentValue}...");

						if (resourceContainers[type].ResourceType.IsScale)
						{
							Cat.Debug.LogError($"Reset {type.name} to ZERO");
							resourceContainers[type].saveData.currentValue = 0;
						}
					}
				}
				else
				{
					resourceContainers[type].ClearToday();
				}
			}
	}

	/// <summary>
	/// A rise goes through the container's normal add path. A drop sets current to v directly and
	/// zeroes added. Example: Available 10 and v 14 adds 4, while v 6 forces current to 6. An equal
	/// value changes nothing.
	/// </summary>
	public void ForceTo(ResourceType type, int v)
	{
		if (DEBUG_CHANGES) Debug.Log($"Forcing {type} value {v}");

		var old = resourceContainers.SafeGet(type)
			.Available;
		var dif = v - old;
		{
			if (dif != 0)
			{
				if (dif > 0)
				{
					resourceContainers[type].Add(dif, false);
				}
				else
				{
					resourceContainers[type].ForceCurrentValue(v);
					resourceContainers[type].addedValue = 0;
				}
			}
		}
	}

	/// <summary>
	/// Uses current rather than max and returns early on zero. Like the other Add and Remove
	/// overloads, it does not follow the juxtaposing redirect.
	/// </summary>
	public void Add(Resource r, bool forceImmediate = false)
	{
		if (r.current == 0) return;
		if (DEBUG_CHANGES) Debug.Log($"Adding {r.name} value {r.current}");

		resourceContainers.SafeGet(r.type)
			.Add(r.current, forceImmediate);
	}

	public void HandleAdd(GameElementDefinition def, int value)
	{
		Add((ResourceType)def, value);
	}

	/// <summary>
	/// Unlike the Resource overload, a zero value is still passed on, and a type without a
	/// container throws KeyNotFoundException.
	/// </summary>
	public void Add(ResourceType type, int value, bool forceImmediate = false)
	{
		if (DEBUG_CHANGES) Debug.Log($"Adding {type.name} value {value}");
		resourceContainers[type].Add(value,forceImmediate);
	}

	public void Remove(Resource r)
	{
		if (DEBUG_CHANGES) Debug.Log($"Removing {r.name} value {r.current}");
		resourceContainers[r.type].RemoveDirectly(r.current);
	}

	public void HandleRemove(GameElementDefinition def, int value)
	{
		Remove((ResourceType)def, value);
	}

	public void Remove(ResourceType type, int value)
	{
		if (DEBUG_CHANGES) Debug.Log($"Removing {type.name} value {value}");
		resourceContainers[type].RemoveDirectly(value);
	}

	/// <summary>
	/// Only the first slot is written, while HasJuxtaposing scans every slot.
	/// </summary>
	public void SetJuxtaposing(ResourceType fromType, ResourceType toType)
	{
		AData(fromType).juxtaposingAsRes[0] = toType.ID;
	}
	
	
	/// <summary>
	/// Zero marks an empty slot, so the first non-zero ID wins and a definition with ID 0 cannot be
	/// a target. Callers recurse on the target, so a redirect from A to B to C is followed through.
	/// </summary>
	public bool HasJuxtaposing(ResourceType fromType, out ResourceType juxtType)
	{
		var fromSave = AData(fromType);
		for (var i = 0; i < fromSave.juxtaposingAsRes.Length; i++)
		{
			var juxtID = fromSave.juxtaposingAsRes[i];
			if (juxtID != 0)
			{
				juxtType = GetDefinitionByID(juxtID);
				return true;
			}
		}
		juxtType = null;
		return false;
	}
	/// <summary>
	/// Sums the current values of every type carrying the trait, each after its own redirect, and
	/// compares the total with amount.
	/// </summary>
	public bool HasTrait(ResourceTrait trait, int amount)
	{
		return GetTotalValueForTrait(trait) >= amount;
	}

	/// <summary>
	/// Order matters: redirect first, then wild creatures always count as present. Next, trait or
	/// class types check each expanded concrete type alone, without pooling them. Last, the type's
	/// own container is checked. Example: expansions holding 3 and 2 fail an amount of 4 one by
	/// one, even though together they hold 5.
	/// </summary>
	public bool Has(ResourceType _type, int amount)
	{
		if (HasJuxtaposing(_type,out var juxtType))
		{
			return Has(juxtType, amount);
		}

		if (_type.IsWildCreature) return true;

		if (Building.EXPAND_RESOURCES_FROM_INPUTS && _type.IsTraitOrClass)
		{
			var expanded = ResourceType.ExpandTypeIntoCache(_type);
			foreach (var exptype in expanded)
			{
				if (_type.MatchesExpansions && resourceContainers.SafeGet(exptype).Has(amount)) return true;
			}
		}

		if (!_type.MatchesExpansions) return false;

		return resourceContainers.SafeGet(_type).Has(amount);
	}

	/// <summary>
	/// Unlike Has, there is no wild-creature shortcut and no expansion; only the redirected type's
	/// own container is checked.
	/// </summary>
	public bool HasReserved(ResourceType _type, int amount)
	{
		if (HasJuxtaposing(_type,out var juxtType))
		{
			return HasReserved(juxtType, amount);
		}
		
		if (!_type.MatchesExpansions) return false;

		return resourceContainers.SafeGet(_type).HasReserved(amount);
	}

	public bool HasSomeResources()
	{
		foreach (var value in resourceContainers.Values)
			if (value.Available > 0)
				return true;

		return false;
	}

	public bool CanPayFor(ResourceType type, int value)
	{
		return Has(type, value);
	}

	/// <summary>
	/// Informational types always count as payable, and the check uses max rather than current.
	/// </summary>
	public bool CanPayFor(Resource res)
	{
		if (res.type.IsInformational) return true;

		return Has(res.type, res.max);
	}

	public bool CanPayFor(List<Resource> resources)
	{
		return CanPayFor(resources.ToArray());
	}

	/// <summary>
	/// With the cheat flag set, the resources are added first, so the check that follows passes.
	/// Otherwise it stops at the first unaffordable entry.
	/// </summary>
	public bool CanPayFor(Resource[] resources)
	{
		if (TConfig.I.CheatAddResources)
		{
			Game.I.resourcesHandler.AddCheatResources(resources.ToList());
		}

		for (var i = 0; i < resources.Length; i++)
		{
			var res = resources[i];
			if (!CanPayFor(res)) return false;
		}

		return true;
	}

	public bool Reserve(Resource res)
	{
		return Reserve(res.type, res.max);
	}

	/// <summary>
	/// Informational types report success without reserving anything. Otherwise the amount is
	/// reserved on this type's container only after Has succeeds.
	/// </summary>
	public bool Reserve(ResourceType resourceType, int amount)
	{

		if (HasJuxtaposing(resourceType,out var juxtType))
		{
			return Reserve(juxtType, amount);
		}
		
		if (resourceType.IsInformational) return true;

		if (DEBUG_CHANGES) Debug.Log($"Trying to reserve {resourceType.name} value {amount}");

		if (Has(resourceType, amount))
		{
			if (DEBUG_CHANGES) Debug.Log($"Reserving {resourceType.name} value {amount}");
			resourceContainers[resourceType].Reserve(amount);
			return true;
		}

		if (DEBUG_CHANGES) Debug.Log($"Could not reserve {resourceType.name} value {amount}");

		return false;
	}

	public bool UnreserveOrAdd(Resource res)
	{
		return UnreserveOrAdd(res.type, res.max);
	}

	/// <summary>
	/// Always returns true: when the reserved amount is not held, the amount is added as new stock
	/// instead.
	/// </summary>
	public bool UnreserveOrAdd(ResourceType resourceType, int amount)
	{

		if (HasJuxtaposing(resourceType,out var juxtType))
		{
			return UnreserveOrAdd(juxtType, amount);
		}
		
		if (HasReserved(resourceType, amount))
		{
			if (DEBUG_CHANGES) Debug.Log($"Unreserving {resourceType.name} value {amount}");
			resourceContainers[resourceType].Unreserve(amount);
			return true;
		}
		else
		{
			Add(resourceType,amount);
			return true;
		}
	}

	void CommitReserved(ResourceType resourceType, int amount)
	{
		if (HasJuxtaposing(resourceType,out var juxtType))
		{
			CommitReserved(juxtType, amount);
			return;
		}

		resourceContainers[resourceType].CommitReserved(amount);
	}

	public void HandleCommitReserved(GameElementDefinition def, int value)
	{
		CommitReserved((ResourceType)def, value);
	}

	/// <summary>
	/// Undoes a spend: the spent-resources statistic is decremented and the amount is added back
	/// through the normal add path.
	/// </summary>
	public void Restore(ResourceType resourceType, int amount)
	{
		if (HasJuxtaposing(resourceType,out var juxtType))
		{
			Restore(juxtType, amount);
			return;
		}
		
		if (DEBUG_CHANGES)
			Debug.Log($"Restoring {resourceType} value {amount}");
		
		
		Game.I.statisticsHandler.Decrement(StatisticType.N_RESOURCES_SPENT, resourceType.UNIQUE_ENTITY_ID, amount);
		resourceContainers[resourceType].Add(amount, false);
	}

	public void Restore(Resource res)
	{
		Restore(res.type, res.max);
	}

	/// <summary>
	/// Each entry restores its max, not its current value.
	/// </summary>
	public void Restore(List<Resource> cost)
	{
		for (var i = 0; i < cost.Count; i++)
		{
			Resource r = cost[i];
			Restore(r.type, r.max);
		}
	}

	public void Print()
	{
		var output = "";

		output += "Current resources:";
		foreach (var type in resourceContainers.Keys)
			if (resourceContainers[type].Available > 0)
				output += $"\n{type}: {resourceContainers[type].Available}";

		Debug.Log(output);
	}

	/// <summary>
	/// Types that fail MatchesExpansions are reported as unproducible before any building is
	/// consulted.
	/// </summary>
	public bool CouldProduce(ResourceType resType)
	{
		if (HasJuxtaposing(resType,out var juxtType))
		{
			return CouldProduce(juxtType);
		}
		
		if (!resType.MatchesExpansions) return false;
		return Game.I.buildingsHandler.BuildingsThatCanProduce(resType).FastAny();
	}

	public bool CouldProduceWithKnowledge(ResourceType resType)
	{
		if (HasJuxtaposing(resType,out var juxtType))
		{
			return CouldProduceWithKnowledge(juxtType);
		}
		
		if (!resType.MatchesExpansions) return false;
		return Game.I.researchHandler.CouldProduceResource(resType);
	}

	/// <summary>
	/// Marks the container of every output of every exchange as discovered. Nothing here ever sets
	/// the flag back to false.
	/// </summary>
	public void HandleCouldProduceFrom(Building b)
	{
		if (!b.definition.HasAnyOutputResources()) return;
		var outputs = b.definition.GetOutputsFromAllExchanges();
		for (var i = 0; i < outputs.Count; i++)
		{
			var res = outputs[i];
			var container = resourceContainers.SafeGet(res.type);
			if (!container.discoveredOnce)
			{
				container.discoveredOnce = true;
			}

		}
	}

	/// <summary>
	/// Only containers not yet discovered are checked, so types already discovered skip the
	/// building query.
	/// </summary>
	public void UpdateContainersForResourcesBuildingsCouldProduce()
	{
		foreach (var container in resourceContainers.Values)
			if (!container.discoveredOnce)
				if (CouldProduce(container.ResourceType))
					container.discoveredOnce = true;
	}

	public int GetGemValue(ResourceType resType, bool ignoreAddedWeirdBug = false)
	{
		return GetCurrentResourceValueForType(resType, ignoreAddedWeirdBug);
	}

	/// <summary>
	/// The flag chooses CurrentWithoutAdded over Available, which leaves out the amount the
	/// container counts as added.
	/// </summary>
	public int GetCurrentResourceValueForType(ResourceType resType, bool ignoreAddedWeirdBug = false)
	{
		if (HasJuxtaposing(resType,out var juxtType))
		{
			return GetCurrentResourceValueForType(juxtType, ignoreAddedWeirdBug);
		}
		
		if (ignoreAddedWeirdBug)
		{
			return resourceContainers[resType].CurrentWithoutAdded;
		}
		return resourceContainers[resType].Available;
	}

	public int GetTotalValueForTrait(ResourceTrait trait)
	{
		var types = Game.I
			.resourcesHandler.GetResourceTypesByTrait(trait);
		var tot = 0;
		for (var i = 0; i < types.Count; i++)
		{
			var resourceType = types[i];
			tot += GetCurrentResourceValueForType(resourceType);
		}

		return tot;
	}

	public int GetTotalValueFor(ResourceType type)
	{
		return GetCurrentResourceValueForType(type);
	}

	public ResourcesContainer GetResourceContainer(ResourceType type)
	{
		return resourceContainers.SafeGet(type);
	}

	/// <summary>
	/// The name is lower-cased to match the keys LoadDataCO stores, so matching ignores case.
	/// </summary>
	public ResourceTrait GetTraitByName(string name)
	{
		return allResourceTraits.SafeGet(name.ToLower());
	}

	public void AddCheatResources(List<Resource> bonusResources)
	{
		for (var i = 0; i < bonusResources.Count; i++)
			{
				var bonus = bonusResources[i];
				AddCheatResource(bonus);
		}
	}

	/// <summary>
	/// Informational types are skipped. The resource is set to its maximum and added immediately,
	/// and non-creatures are also reported to the pool GUI.
	/// </summary>
	public void AddCheatResource(Resource bonusResource)
	{
		if (bonusResource.type.IsInformational)
			return;

		bonusResource.SetToMaximum();
		Add(bonusResource, true);

		var type = bonusResource.type;
		if (!bonusResource.IsCreature())
		{
			Game.I.resourcesPoolGui.HandleInResource(type, bonusResource.max);
		}
	}

	/// <summary>
	/// Only scale types produce gems here; for other types the coroutine just waits for pop-ups to
	/// arrive.
	/// </summary>
	public IEnumerator DirectlyAddResource(Resource bonusResource, Transform fromTr = null)
	{
		if (fromTr == null)
		{
			fromTr = Game.I.WorldTransform;
		}
		if (bonusResource.type.IsScale)
		{
			Game.I.scalesHandler.GenerateGems(bonusResource.max, bonusResource.type, fromTr, false);
		}
		yield return Game.I.floatingManager.floatController.WaitForAllPopUpsToArriveCO();
	}

	/// <summary>
	/// Ends at once without yielding a value.
	/// </summary>
	public IEnumerator GenerateBonusResources()
	{
		yield break;
	}

	/// <summary>
	/// Every entry is checked without stopping early, so each unaffordable type gets pulsed and all
	/// of them appear in one message. With pop false there is no visual feedback. The no-cost cheat
	/// adds the cost first so the check passes.
	/// </summary>
	public bool CheckCanPayCost(List<Resource> cost, bool pop = true)
	{
		if (TConfig.I.CheatNoBuildingCosts)
		{
			Game.I.resourcesHandler.AddCheatResources(cost);
		}


		var unaffordable = new List<ResourceType>();
		for (var i = 0; i < cost.Count; i++)
		{
			var r = cost[i];
			if (!CanPayFor(r))
			{
				unaffordable.Add(r.type);
				if (pop)
				{
					Game.I.resourcesPoolGui.PulseError(r.type);
					if (Game.I.buildingInfo.IsShown())
					{
						Game.I.buildingInfo.PulseCostResource(r);
					}
				}
			}
		}

		var canPay = unaffordable.Count == 0;
		if (pop)
			if (!canPay)
				EH.I.Pop("noresources_specific", unaffordable.ToJoinedStringGame("", "", ", "));
		return canPay;
	}

	/// <summary>
	/// For each pool type, the excess of currentValue over the cap is handed to the floating
	/// manager, the coroutine waits for its pop-ups, and the cap hint is unlocked. Example: cap 30
	/// and current 34 dissipate 4. The cap is computed again for each type.
	/// </summary>
	public IEnumerator DissipateOverCapCO()
	{
		foreach (var rt in resourceContainers.Keys)
		{
			if (rt.CountsAsPoolResource)
			{
				var excess = resourceContainers[rt].currentValue - CurrentResourceCap;
				if (excess > 0)
				{
					Game.I.floatingManager.DissipateResourceToTheVoid(rt, excess);
					yield return Game.I.floatingManager.floatController.WaitForAllPopUpsToArriveCO();
					Game.I.instructionsHandler.UnlockHint("Resources_Cap");
				}
			}
		}
	}
	
	
	
	
	/// <summary>
	/// Sets the redirect from an elder trait, so it needs the per-ID data from LoadDataCO.
	/// </summary>
	public void InitCurrentGame()
	{
		if (Game.I.elderDefinitionHandler.TryGetTrait<JuxtaposingElderTrait>(out var juxtTrait))
		{
			Game.I.resourcesHandler.SetJuxtaposing(juxtTrait.FromType, juxtTrait.ToType);
		}
	}

	/// <summary>
	/// ResetResourcesDaily empties this type's container each day instead of using the normal daily
	/// reset.
	/// </summary>
	public ResourceType pipResourceType;
	public ResourceType blankResourceType;
	public ResourceType orResourceType;
	public ResourceType unknownResourceType;
	public ResourceType elderResourceType;
	public ResourceType scienceResourceType;
	public ResourceType noFoodResourceType;
	public ResourceType hitpointResourceType;
	public TraitDefinition[] foodTraits;

	/// <summary>
	/// Keyed by definition reference; Initialise replaces the whole map.
	/// </summary>
	public Dictionary<ResourceType, ResourcesContainer> resourceContainers = new Dictionary<ResourceType, ResourcesContainer>();
	/// <summary>
	/// Reused by WillGoOverCap to return its result.
	/// </summary>
	List<ResourceType> overCapCache = new List<ResourceType>();
	public static bool DEBUG_CHANGES = false;

	/// <summary>
	/// Default cap floor, and also the Available threshold below which WillGoOverCap never lists a
	/// type.
	/// </summary>
	public static int MIN_CAP = 30;

	/// <summary>
	/// Static, so it is shared by every handler and filled only by LoadDataCO.
	/// </summary>
	static List<ResourceType> allResourceDefinitions;

	/// <summary>
	/// Per-ID extra data, including the juxtaposing slots read by HasJuxtaposing.
	/// </summary>
	public static Dictionary<int, ResourceType.SaveData>
		additionalResourceDefData;

	/// <summary>
	/// Keys are lower-case trait names.
	/// </summary>
	static Dictionary<string, ResourceTrait> allResourceTraits;
	/// <summary>
	/// Static and filled by LoadDataCO, keyed by exact definition name.
	/// </summary>
	private static Dictionary<string, ResourceType> resTypeCache = new Dictionary<string, ResourceType>();
}
