/*
 * Pip-targeted event logic that keeps every selected pip outside before animating and exposes the
 * targets' UIDs in selection order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PipoEventLogic : EventLogic<Pipo, PipoEventSelector, PipoEventEffect, PipoEventAnimation>
{
	GameWorldElement _gweTargets;

	public override void PrepareAnimation()
	{
		int i;
		for (i = 0; i < targets.Count; i++)
		{
			targets[i].StayOutside(true);
		}
	}

	public override IEnumerable<int> GetTargetUIDS()
	{
		for (int iTarget = 0; iTarget < targets.Count; iTarget++)
		{
			var target = targets[iTarget];
			yield return target.UID;
		}
	}
}
