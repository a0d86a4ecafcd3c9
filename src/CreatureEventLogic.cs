/*
 * Creature-targeted event logic; before animating, it keeps every selected creature outside.
 */
using UnityEngine;

public class CreatureEventLogic : EventLogic<Creature, CreatureEventSelector, CreatureEventEffect, CreatureEventAnimation>
{
	public override void PrepareAnimation()
	{
		for (int i = 0; i < targets.Count; i++)
		{
			targets[i].StayOutside(true);
		}
	}
}
