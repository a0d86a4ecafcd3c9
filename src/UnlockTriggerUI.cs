/*
 * Lists in an info panel what unlocks a game definition: building-count statistic targets first,
 * then one entry specific to buildings, events or elders.
 */
using UnityEngine;

public class UnlockTriggerUI : GameUIElement
{
	public void SetDefinition(GameElementDefinition def)
	{
		InfoContainerUI info = this.GetComponent<InfoContainerUI>();
		info.SetTitle("unlock", "unlock_trigger");
		foreach (var trig in def.unlockTrigger.statisticTargets)
		{
			// Only building-count statistics are shown; the type of each statistic target is
			// checked, and other types add no row.
			if (trig.type == StatisticType.N_BUILDINGS_BUILT || trig.type == StatisticType.C_BUILDINGS_CURRENT)
			{
				BuildingDefinition building = Game.I.buildingsHandler.GetDefinitionByUEID(trig.parameter);
                int number = trig.targetValue;
                info.AddItem(building, number, new LocKey("unlock_trigger_n_builts"));
            }
		}
		if (def.DefType == GameDefinitionType.BuildingDefinition)
		{
			var bDef = def as BuildingDefinition;
			if (bDef.unlockedWithBuilding != null)
			{
				info.AddItem(bDef.unlockedWithBuilding, new LocKey("unlock_trigger_with_building"), 0, null, null);
			}
		}
		else if (def.DefType == GameDefinitionType.EventDefinition)
		{
			var eDef = def as EventDefinition;
			// A chain-from unlock takes precedence; both branches show ChainFromEvent, each with a
			// different label.
			if (eDef.unlockedFromChain)
			{
				info.AddItem(eDef.ChainFromEvent, new LocKey("unlock_trigger_from_chain_event"), 0, null, null);
			} else if (eDef.unlockedWithChain)
			{
				info.AddItem(eDef.ChainFromEvent, new LocKey("unlock_trigger_with_chain_event"), 0, null, null);
			}
		}
		else if (def.DefType == GameDefinitionType.ElderDefinition)
		{
			var elDef = def as ElderDefinition;
			// Elders always get a win row with the count 1, plus a row for the unlocking elder
			// when one is set.
			info.AddItemWPrefix(SpritesHandler.Instance.GetGeneralIcon("win"), new LocKey("unlock_trigger_win", 1.ToString()), new LocKey("unlock_trigger_won_game"), null, default(LocKey));

			if (elDef.unlockingElder != null){
				info.AddItem(elDef.unlockingElder, new LocKey("unlock_trigger_unlocked_elder"), 0, null, null);
			}
		}
	}
}
