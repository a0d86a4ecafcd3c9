/*
 * Gives every event creature the same movement order, one after another, by running a coroutine
 * that maps the configured action to a Do_ method on the creature. Shared-target orders take their
 * building from data.sharedTargetGO, the BUILDING variants from data.selectedBuildings at
 * targetIndex, and going outside also passes the creature's position in the list.
 */
using UnityEngine.Serialization;
using static MiniAnimationSerialization;

public class MoveActionMiniAnimation : AbstractMiniAnimation
{
	public CreatureMoveAction action;
	/// <summary>
	/// Index into data.selectedBuildings for the BUILDING variants; every creature uses the same
	/// index.
	/// </summary>
	public int targetIndex;
	/// <summary>
	/// Lets shared-target orders go ahead even when the building is not Enterable.
	/// </summary>
	public bool forceIt;

	protected override System.Collections.IEnumerator AnimateAllCO(System.Collections.Generic.List<Creature> creatures,
		System.Collections.Generic.List<GameWorldElement> targets, SSGAData data)
	{
		for (int i = 0; i < creatures.Count; i++)
		{
			// Each creature's coroutine takes at least one frame, so orders go out a frame or more
			// apart.
			yield return StartCoroutine(DoActionCO(creatures[i], action, i, data));
		}
	}

	System.Collections.IEnumerator DoActionCO(Creature creature, CreatureMoveAction moveAction, int index,
		SSGAData data)
	{
		yield return null; //to postpone the logic until overridenValues are set if needed
		switch (moveAction)
		{
			case CreatureMoveAction.IDLE:
				creature.Do_Idle();
				break;
			case CreatureMoveAction.TRAVEL_HOME:
				creature.Do_TravelBackHome();
				break;
			case CreatureMoveAction.WANDER:
				creature.Do_Wander();
				break;
			case CreatureMoveAction.WANDER_NO_PAUSE:
				creature.Do_Wander_NoPause();
				break;
			case CreatureMoveAction.WANDER_SCARED:
				creature.Do_WanderScared();
				break;
			case CreatureMoveAction.WANDER_HOME:
				creature.Do_WanderAroundHome();
				break;
			case CreatureMoveAction.GO_INSIDE_SHARED:
				// A missing shared target only logs an error and the creature gets no order.
				if (data.sharedTargetGO == null)
				{
					UnityEngine.Debug.LogError("No shared target found! Do not go!");
				}
				else
				{
					var b = data.sharedTargetGO.GetComponent<Building>();
					if (b.Enterable || forceIt)
					{
						creature.Do_GoInsideBuilding(b);
					}
				}
				break;
			case CreatureMoveAction.GO_INSIDE_BUILDING:
				creature.Do_GoInsideBuilding(data.selectedBuildings[targetIndex]);
				break;
			case CreatureMoveAction.GO_OUTSIDE_SHARED:
				if (data.sharedTargetGO == null)
				{
					UnityEngine.Debug.LogError("No shared target found! Do not go!");
				}
				else if (data.sharedTargetGO.GetComponent<Building>().Enterable || forceIt)
				{
					// index is the creature's position in the list.
					creature.Do_GoOutside(data.sharedTargetGO.GetComponent<Building>(), index);
				}
				break;
			case CreatureMoveAction.GO_OUTSIDE_BUILDING:
				creature.Do_GoOutside(data.selectedBuildings[targetIndex], index);
				break;
		}
	}
}
