/*
 * Shows a hover tooltip for a UI element through the game's tooltip pop-up. On pointer enter it
 * uses the feedback object's name or description when that object is set and unlocked; otherwise
 * it uses the localized key text plus an extra "tp_" text. Leaving the element or disabling the
 * component stops the hover. While a controller is the active input and the OS mouse is still,
 * pointer events that did not come from the controller are ignored.
 */
using Cat.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
public class OhTooltip : GameUIElement, IPointerEnterHandler, IPointerExitHandler
{

	public string key;
	public GameElementDefinition def;
	private Ref<IGEDFeedback> _fed;
	/// <summary>
	/// An explicitly set reference wins; otherwise def is used when it implements IGEDFeedback, and
	/// the result is null if it does not.
	/// </summary>
	public IGEDFeedback Fed
	{
		get
        {
			if (!_fed.isSet)
				return def as IGEDFeedback;

			return _fed.reference;
        }
		set
        {
			_fed.Set(value);
        }
	}
	public InfoType Info;

	public string text;
	/// <summary>
	/// Uses the localized text for key when that key exists, and the raw text field otherwise.
	/// </summary>
	protected string Text
	{
		get
		{
			if (key.IsNullOrEmpty() || !LocalizationEngine.HasKey(key))
				return text;

            return LocalizationEngine.GetText(key);
        }
	}
    /// <summary>
    /// The extra line is looked up under "tp_" plus key.
    /// </summary>
    protected string AdditionalText
	{
		get
        {
            return LocalizationEngine.GetTextOrNone("tp_" + key);
        }
	}

	public System.Action onRefresh;

    protected void Enter(BaseEventData baseEvent)
	{
		// A failure in this check is only logged, and the tooltip still goes ahead.
		try
		{
			if (Game.Ready && !Game.I.cursorGui.OSMouseIsMoving && StaticInput.CurrentInputSystem == InputSystem.Controller && !InputFocusGroupNonGeneric.IsEventDataController(baseEvent))
			{
				return;
			} // normally, when setting the focus on a UI element by selecting with the controller, the mouse will move to the selected element
		}
		catch (System.Exception e)
		{
            Debug.LogWarning("Caught on tooltip: " + e);
		}

		if (verbose) Debug.Log($"ENABLED? {Fed} {enabled}");
		if (!enabled)
			return;
		
		if (verbose) Debug.Log($"ENTER TOOLTIP {Fed}");
		onRefresh.Trigger();
		// Missing or locked feedback falls back to the plain text tooltip.
		if (Fed == null || !Fed.IsUnlocked())
        {
			if (!enabled)
				return;
			if (verbose) Debug.Log("ENTER TOOLTIP " + Text);
			Game.I.toolTipPopUp.StartHover(this, Text, AdditionalText);
		}
		else
        {
			// Name shows the pretty name with the description beneath; Description shows only the
			// description; any other value throws.
			switch (Info)
			{
				case InfoType.Name:
					Game.I.toolTipPopUp.StartHover(this, Fed.GetPrettyName(false), Fed.GetDescription());
					break;
				case InfoType.Description:
					Game.I.toolTipPopUp.StartHover(this, Fed.GetDescription(), "");
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}
	}

	public void AssignLocKey(LocKey locKey)
	{
		// A missing key disables the component, which also makes Enter return early.
		if (locKey.Exists)
		{
			enabled = true;
			text = locKey.Text;
		}
		else
		{
			enabled = false;
			text = string.Empty;
        }
	}

	private void OnDisable()
	{
		// Stops the hover so the tooltip does not outlive its element.
		Exit(null);
	}

	protected void Exit(BaseEventData baseEvent)
	{
		try
        {
			if (Game.Ready && !Game.I.cursorGui.OSMouseIsMoving && StaticInput.CurrentInputSystem == InputSystem.Controller && !InputFocusGroupNonGeneric.IsEventDataController(baseEvent))
			{
				return;
			} // normally, when setting the focus on a UI element by selecting with the controller, the mouse will move to the selected element

			if (verbose) Debug.Log("EXIT TOOLTIP " + Text);
			if (Game.I)
			{
				// Test scenes skip the pop-up call.
				if (!Game.I.TEST_SCENE)
					Game.I.toolTipPopUp.StopHover_OnElement(this);
			}
        }
		catch(System.Exception e)
        {
			Debug.LogWarning("Caught on tooltip: " + e);
        }
		
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		Enter(eventData);
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		Exit(eventData);
	}
}
