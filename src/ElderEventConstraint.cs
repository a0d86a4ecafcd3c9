/*
 * Passes only while the game's current elder definition has the same ID as elderDef.
 */
using UnityEngine;

public class ElderEventConstraint : EventConstraint
{
	public ElderDefinition elderDef;

    public override bool CheckValidity(bool continuousState, out string errorStr)
	{
        errorStr = "";
        return Game.I.elderDefinitionHandler.GetCurrentElderDefinition().ID == elderDef.ID;
    }
}
