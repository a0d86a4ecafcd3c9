/*
 * Lists every pip as a row in a panel and handles controller navigation between the list and a
 * row's own controls. The MessagePanel's open event enables this component, runs the one-time
 * setup and rebuilds the rows from the pips handler. Its close event resets the focus state and
 * disables the component, so Update runs only while the panel is open. Update tracks whether the
 * controller is inside a row's focus group and moves focus and icons between the list and that
 * row.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreaturesRecapMenu : MonoBehaviour
{
	private PipsHandler pipsHandler;
	private MessagePanel panel;

	public CreatureRecapInfoUI creatureInfoUIPrefab;
	private PooledList<CreatureRecapInfoUI> creatureInfoUIlist;

	public ActualContentFitter scrollContentFitter;

	private bool initialised;

	public CustomFocusGroup ListFocusGroup;
	public CloseMessageMenuButton CloseMessageMenuButton;
	
	private void Awake()
	{
		panel = GetComponent<MessagePanel>();
		panel.onOpen += HandlePanelOpen;
		panel.onClose += HandlePanelClose;
		
		// Stays disabled until the panel opens, so Update does nothing while the panel is hidden.
		enabled = false;
	}

	private void HandlePanelOpen()
	{
		enabled = true;
		
		Initialise();
		UpdateValues();
	}
	
	public void Initialise()
	{
		if (initialised)
		{
			return;
		}
		
		initialised = true;
		// UpdateValues frees and takes from this pool, so Initialise must run before it.
		creatureInfoUIlist = new PooledList<CreatureRecapInfoUI>(creatureInfoUIPrefab);
		// prefab set up is hidden by default
		creatureInfoUIPrefab.SetActive(false);

		pipsHandler = Game.I.pipsHandler;
	}

	private void UpdateValues()
	{
		// Returns every row from the previous opening to the pool before one row is taken per pip.
		creatureInfoUIlist.FreeAll();

		List<Pipo> all = pipsHandler.GetAllPips();
		// Living pips weigh 1 and dead ones 2, so sorting by this key keeps the two groups apart.
		all.SortBy((p) =>
		{
			int weight = 0;

			if (p.IsDead())
			{
				weight += 2;
			}
			else
			{
				weight += 1;
			}

			return weight;
		});
		foreach (Pipo pipo in all)
		{
			CreatureRecapInfoUI info = creatureInfoUIlist.Take();
			info.SetCreature(pipo);
			info.SetActive(true);
			
			// A reused row may still carry controller state from an earlier opening, so its focus
			// flag and icons are reset here.
			info.nameTextUI.focusedByController = false;

			info.nameControllerIconUI.SetActive(false);
			info.selectControllerIconUI.SetActive(false);
		}
		
		scrollContentFitter.Trigger();
	}

	private bool focusingOnPip;
	
	public void Update()
	{
		if (StaticInput.CurrentInputSystem != InputSystem.Controller)
		{
			return;
		}

		var current = ListFocusGroup.Current;

		if (current == null)
		{
			return; 
		}

		CreatureRecapInfoUI focusedEntry = current.GetComponent<CreatureRecapInfoUI>();
		
		if (!focusingOnPip)
		{
			focusedEntry.selectControllerIconUI.SetActive(true);
		}

		// The main button moves focus into the focused row's own group. The close button stays
		// disabled until back is pressed or the panel closes.
		if (StaticInput.ButtonMainDown && !focusingOnPip)
		{
			focusingOnPip = true;
			CloseMessageMenuButton.enabled = false;

			StaticInput.ForceInGameStartFocusOn(focusedEntry.FocusGroup);
			focusedEntry.nameTextUI.focusedByController = true;
			
			focusedEntry.nameControllerIconUI.SetActive(true);
			focusedEntry.selectControllerIconUI.SetActive(false);
		}
		
		if (StaticInput.InputDown(GameInput.back) && focusingOnPip)
		{
			focusingOnPip = false;
			CloseMessageMenuButton.enabled = true;

			StaticInput.ForceInGameStartFocusOn(ListFocusGroup);
			focusedEntry.nameTextUI.focusedByController = false;
			
			focusedEntry.nameControllerIconUI.SetActive(false);
		}
	}

	private void HandlePanelClose()
	{
		focusingOnPip = false;
		CloseMessageMenuButton.enabled = true;
		
		enabled = false;
	}
}
