using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;
using TMPro;
using UI.Utils;
using UI;

/// <summary>
/// Non-generic
/// </summary>
public class InputFocusGroupNonGeneric : MonoBehaviour
{
	[Header("Options 1")]
	/// <summary>
	/// Whether I am ignoring (staying focusable) when the special focus is happening
	/// </summary>
	public bool IgnoreSpecialFocus;

	/// <summary>
	/// Whether the we did not use keyboard but we clicked the element
	/// </summary>
	public static bool manualFocus = false;

	/// <summary>
	/// Public event data
	/// </summary>
	/// <value>The controller event data.</value>
	public static PointerEventData ControllerEventData
	{
		// Pointer id 1241 tags the synthetic controller events; IsEventDataController checks for
		// that same value, so both must stay in step.
		get { return new PointerEventData(EventSystem.current) {pointerId = 1241}; }
	}

	/// <summary>
	/// Whether the event data is from the controller
	/// </summary>
	public static bool IsEventDataController(BaseEventData data)
	{
		if (data == null)
		{
			return false;
		}

		var pointerData = data as PointerEventData;
		return pointerData != null && pointerData.pointerId == 1241;
	}

	/// <summary>
	/// The action map to switch to when we start focusing on this group
	/// </summary>
	public virtual StaticInput.ActionSetHandle ActionHandle
	{
		get { return StaticInput.ActionSetHandle.MenuControls; }
	}

	/// <summary>
	/// Stop responding to input and remove from the currently focused group
	/// </summary>
	public virtual void StopFocusing()
	{
		enabled = false;
		if (FocusGroupStatics.CurrentlyFocused == this)
		{
			FocusGroupStatics.CurrentlyFocused = null;
		}
	}

	/// <summary>
	/// Start focusing on me - activate the behaviour
	/// </summary>
	public virtual void StartFocusing()
	{
	}

	protected bool paused;

	public void PauseFocusing(bool choice)
	{
		Cat.Debug.LogError("PAUSE FOCUSING: " + choice);
		paused = choice;

		// show no cursor for pausing
		if (!choice || StaticInput.CurrentInputSystem == StaticInput.InputSystem.Mouse)
		{
			Game.I.cursorGui.Show(true);
		}
		else
		{
			Game.I.cursorGui.Show(false);
		}
	}
}
