/*
 * Keeps resource amounts in step with living creatures and shows a sliding strip with one counter
 * widget per farm-animal definition that has had creatures. UpdateResourceValues first forces the
 * resource amounts, then lazily creates missing widgets and refreshes their counts, and finally
 * resizes the strip. Widgets are keyed by definition in a dictionary and their objects are kept in
 * a list. Clear destroys both, so the next update rebuilds them.
 */
using Cat;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreaturesResourcesUI : HidingMenuHandler, IClearable
{
	public GameObject singleCreatureUIPrefab;
	public Transform uiPivot;
	private Dictionary<CreatureDefinition, CreaturesResourcesSingleUI> creaturesUIsDict; 
	
	private List<GameObject> spawnedGos;

	public void Clear()
	{
		foreach (GameObject spawnedGo in spawnedGos)
		{
			Object.Destroy(spawnedGo);
		}
		spawnedGos.Clear(); 
		creaturesUIsDict.Clear();
	}

	public override void Initialise()
	{
		InitIdlePosition(GetAnchoredPos());

		// Vector3.left * -300 evaluates to (300, 0, 0); the shown delta stays 0 until UpdateSize
		// sets it.
		SetPositionDeltas(Vector3.left * -300, Vector3.zero, Vector3.left * 1);
		SetShownDelta(0);

		DisableManualControlForever();

		spawnedGos = new List<GameObject>();
		creaturesUIsDict = new Dictionary<CreatureDefinition, CreaturesResourcesSingleUI>();

		singleCreatureUIPrefab.gameObject.SetActive(false);
		
		base.Initialise();
	}

	public override void SetPhaseShown(bool testing = false, bool resetAutoBlock = false)
	{
		// Values are refreshed first because UpdateSize can deactivate this object. The base slide
		// then runs only if the object is still active.
		UpdateResourceValues();

		if (gameObject.activeSelf)
		{
			base.SetPhaseShown(testing, resetAutoBlock);
		}
	}

	public void UpdateResourceValues()
	{
		CreaturesHandler creaturesHandler = Game.I.creaturesHandler;
		List<CreatureDefinition> allDef = creaturesHandler.GetAllDefinitions();
		
		// update all non-children
		foreach (CreatureDefinition def in allDef)
		{
			// Farm-animal and machine definitions without the child trait, and with a resource,
			// get that resource forced to the number of living creatures not marked for animated
			// killing.
			if (def.HasTrait(creaturesHandler.farmAnimalTrait) || def.HasTrait(creaturesHandler.machineTrait))
			{
				if (!def.HasTrait(creaturesHandler.childTrait))
				{
					var creatures = creaturesHandler.GetCreaturesOfDefinition(def);
					ResourceType resType = def.resourceDef;

					if (resType != null)
					{
						int count = creatures.Count(x => x.IsAlive && !x.IsMarkedForAnimatedKilling);
						Game.I.resourcesHandler.ForceTo(resType, count);
					}
				}
			}
		}

		foreach (CreatureDefinition def in allDef)
		{
			if (def.HasTrait(creaturesHandler.farmAnimalTrait) && !def.HasTrait(creaturesHandler.childTrait))
			{
				var creatures = creaturesHandler.GetCreaturesOfDefinition(def);
				// Once a widget exists it stays until Clear, even if the count falls to zero.
				if (creatures.Count > 0 || creaturesUIsDict.ContainsKey(def))
				{
					if (!creaturesUIsDict.ContainsKey(def))
					{
						GameObject newGO = singleCreatureUIPrefab.Clone(uiPivot);
						newGO.SetActive(true);

						spawnedGos.Add(newGO);
						creaturesUIsDict[def] = newGO.GetComponent<CreaturesResourcesSingleUI>();

						creaturesUIsDict[def].Initialise(def);
					}

					CreaturesResourcesSingleUI comp = creaturesUIsDict[def];

					// Total counts living creatures in the village, including children of this
					// definition. Available and busy split the adults by Free.
					int totalCount = creatures.Count(x => x.IsAlive && x.InVillage);
					int freeCount = creatures.Count(x => x.IsAlive && x.InVillage && x.Free && !x.IsChild);

					comp.SetTotal(totalCount);
					comp.SetAvailable(freeCount);
					comp.SetBusy(creatures.Count(x => x.IsAlive && x.InVillage && !x.Free && !x.IsChild));
					comp.SetDead(creatures.Count(x => x.IsDead()));

					// Children belong to a separate definition found by name, so Goat looks up
					// GoatChild. If there is none, the children counter is left unchanged.
					string childDefName = def.name + "Child";
					CreatureDefinition childDef = creaturesHandler.GetDefinitionByName(childDefName);

					if (childDef.NotNull())
					{
						int childCount = creaturesHandler.GetCreaturesOfDefinition(childDef).Count(x => x.IsAlive);
						comp.SetChildren(childCount);
					}
				}
			}
		}
		
		UpdateSize();

		return;
	}

	private void UpdateSize()
	{
		gameObject.SetActive(creaturesUIsDict.Count > 0);

		float width = singleCreatureUIPrefab.GetComponent<RectTransform>().rect.width;
		// For example, 3 widgets of width 80 give 240 for both the shown and hinted deltas.
		float finalWidth = creaturesUIsDict.Count * width;

		SetShownDelta(finalWidth);
		SetHintedDelta(finalWidth);
	}

	public CreaturesResourcesSingleUI GetUIForCreatureResource(ResourceType type)
	{
		var def = type.GetRelatedCreatureDefinition();
		return creaturesUIsDict.SafeGet(def);
	}
}
