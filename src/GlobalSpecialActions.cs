/*
 * Binds six global buttons to handlers. Five pass a fixed WorkAction to DoRndAction, which offers
 * it to buildings in the order AllBuildings returns them. The sixth removes every pip from its
 * current action.
 */
using UnityEngine;

public class GlobalSpecialActions : MonoBehaviour
{
	public ActionButton CreateRndChild;
	public TextUI OccupiedSpaceText;

	public ActionButton CureCSSAll;
	public ActionButton CureBSSAll;
	public ActionButton RepairAll;
	public ActionButton ReplantAll;
	public ActionButton UnassignAll;

	public void Start()
	{
		CreateRndChild.action = DoCreateRndChild;
		CureCSSAll.action = DoCureCSSAll;
		CureBSSAll.action = DoCureBSSAll;
		RepairAll.action = DoRepairAll;
		ReplantAll.action = DoReplantAll;
		UnassignAll.action = DoUnassignAll;
	}

	void DoRndAction(WorkAction action)
	{
		var all = Game.I.buildingsHandler.AllBuildings();
		bool success = false;
		foreach (var b in all)
		{
			success = b.FastTryPerform(action);
			if (success)
			{
				Debug.Log($"[GlobalActions] Auto perform {action} in {b.name}");
				break;
			}
		}
		// success holds only the last building's result. It stays false when no building accepts
		// or the list is empty, and then the popup names the action.
		if (!success)
		{
			EH.I.Pop("cannot_perform", new string[] { action.ToString() });
		}
	}

	void DoCreateRndChild()
	{
		DoRndAction(WorkAction.Growth);
	}

	void DoCureCSSAll()
	{
		DoRndAction(WorkAction.CureCSS);
	}

	void DoCureBSSAll()
	{
		DoRndAction(WorkAction.CureBSS);
	}

	void DoRepairAll()
	{
		DoRndAction(WorkAction.Repair);
	}

	void DoReplantAll()
	{
		DoRndAction(WorkAction.Plant);
	}

	void DoUnassignAll()
	{
		var pips = Game.I.pipsHandler.GetAllPips();
		foreach (var pip in pips)
		{
			pip.CleanRemoveFromCurrentAction(false);
		}
	}
}
