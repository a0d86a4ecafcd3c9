/*
 * Shows five counters for one creature definition: total, available, busy, children and dead.
 * Clicking a counter cycles a camera pulse through the matching creatures. Initialise binds the
 * icons, tooltip keys and click handlers, and the owner then pushes counts through the Set
 * methods. Each click queries the creatures handler afresh, filters this definition's creatures
 * and passes them to PulseCycling along with one zoom index shared by all five counters.
 */
using System.Linq;
using UnityEngine;

public class CreaturesResourcesSingleUI : MonoBehaviour
{
	public ActionsUISingle totalUI;
	public ActionsUISingle availableUI;
	public ActionsUISingle busyUI;
	public ActionsUISingle childrenUI;
	public ActionsUISingle deadUI;

	private ResourceType resType;
	private CreatureDefinition definition;
	
	public void Initialise(CreatureDefinition def)
	{
		definition = def;
		resType = def.resourceDef;
		
		
		totalUI.OnClick += Pulse_Total;
		totalUI.iconUI.sprite = resType.sprite;
		totalUI.ConnectToAgepedia(def);
		
		availableUI.OnClick += Pulse_Available;
		availableUI.iconUI.sprite = def.availableIcon;
		availableUI.GetOrAddComponent<OhTooltip>().key = "creatures_adults";

		busyUI.OnClick += Pulse_Busy;
		busyUI.iconUI.sprite = def.busyIcon;
		busyUI.GetOrAddComponent<OhTooltip>().key = "creatures_busy";
		
		childrenUI.OnClick += Pulse_Children;
		childrenUI.iconUI.sprite = def.childIcon;
		childrenUI.GetOrAddComponent<OhTooltip>().key = "creatures_children";
		
		deadUI.OnClick += Pulse_Dead;
		deadUI.iconUI.sprite = def.deadIcon;
		deadUI.GetOrAddComponent<OhTooltip>().key = "creatures_dead";
	}

	public void SetTotal(int v)
	{
		totalUI.SetTotal(v);
	}
	
	public void SetAvailable(int v)
	{
		availableUI.SetTotal(v);
	}
	
	public void SetBusy(int v)
	{
		busyUI.SetTotal(v);
	}
	
	public void SetChildren(int v)
	{
		childrenUI.SetTotal(v);
	}
	
	public void SetDead(int v)
	{
		deadUI.SetTotal(v);
	}

	public Transform GetGuiTransform()
	{
		return totalUI.transform;
	}
	
	/// <summary>
	/// Passed by ref so PulseCycling can advance it between clicks; all five counters move the same
	/// index.
	/// </summary>
	private int zoomIndex;
	
	private void Pulse_Children()
	{
		// Filters on IsChild among the creatures of this definition itself.
		PulseUtilities.PulseCycling(Game.I.creaturesHandler.GetCreaturesOfDefinition(definition).Where(x => x.IsChild).ToList(), ref zoomIndex, PulseType.Neutral);
	}

	private void Pulse_Busy()
	{
		// Busy means adult and not Free, and Pulse_Available takes the adults that are Free, so
		// together they cover every adult.
		PulseUtilities.PulseCycling(Game.I.creaturesHandler.GetCreaturesOfDefinition(definition).Where(x => x.IsAdult && !x.Free).ToList(), ref zoomIndex, PulseType.Neutral);
	}

	private void Pulse_Available()
	{
		PulseUtilities.PulseCycling(Game.I.creaturesHandler.GetCreaturesOfDefinition(definition).Where(x => x.IsAdult && x.Free).ToList(), ref zoomIndex, PulseType.Neutral);
	}

	private void Pulse_Total()
	{
		PulseUtilities.PulseCycling(Game.I.creaturesHandler.GetCreaturesOfDefinition(definition).ToList(), ref zoomIndex, PulseType.Neutral);
	}

	private void Pulse_Dead()
	{
		PulseUtilities.PulseCycling(Game.I.creaturesHandler.GetCreaturesOfDefinition(definition).Where(x => x.IsDead()).ToList(), ref zoomIndex, PulseType.Neutral);
	}
}
