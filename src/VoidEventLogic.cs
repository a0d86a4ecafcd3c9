/*
 * A target type with no traits, tags or name, used so VoidEventLogic can run the generic event
 * flow with targets that carry no state.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoidGameElement : GameWorldElement, IGameplayElement
{
	public DynamicTraits DynamicTraits
	{
		get;
		private set;
	}

	public GameElementDefinition Definition
	{
		get;
		private set;
	}

	/// <summary>
	/// DynamicTraits is never set here, so adding or removing does nothing while it is unset.
	/// </summary>
	public void AddDynamicTrait(ParameterizedTrait ptr, int duration = 0)
    {
        DynamicTraits?.Add(ptr, duration);
    }
	public void RemoveDynamicTrait(ParameterizedTrait ptr)
	{
		DynamicTraits?.Remove(ptr);
	}

	public void RefreshTraitsUI()
	{
	}

	public void Pulse(PulseType pulseType = PulseType.Neutral)
	{
	}

	public void PulseFocus()
	{
	}

	/// <summary>
	/// Always false, so every tag check treats this element as untagged, and AddTag has no effect
	/// to change that.
	/// </summary>
	public bool HasTag(TraitDefinition s)
	{
		return false;
	}

	public void AddTag(TraitDefinition s)
	{
	}

	public void AddTag(TraitDefinition tagTrait, int level, GameElementDefinition gedTarget, GameElementDefinition gedCondition, LabelDefinition labelDef = null)
	{
	}

	/// <summary>
	/// Always empty, whatever forceNoColor is.
	/// </summary>
	public string OwnName(bool forceNoColor = false)
	{
		return "";
	}
}

public class VoidEventLogic : EventLogic<VoidGameElement, EventSelector<VoidGameElement>, VoidEventEffect, VoidEventAnimation> 
{ 
}
