/*
 * Base for clickable UI elements. It routes keyboard, controller and pointer input to virtual
 * hooks (Activate, ActivateSide, Enter, EnterSlow, Exit, ActivateDown, ActivateUp) that subclasses
 * override. Awake wires the sibling Button's onClick to Activate unless a persistent Activate
 * listener is already there, and records the button's starting sprite. Pointer enter and exit
 * track hover state, choose tooltip text for the game's tooltip popup, forward the event to the
 * Button and update the cursor. KeepPressed swaps the button image to its pressed sprite and back,
 * and the Connect methods attach agepedia and tooltip components on demand.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cat.Localization;

public class InteractableUIElement : GameUIElement, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Literal tooltip text, used only when neither LogicTooltipText nor autoTooltipKey supplies a
    /// title.
    /// </summary>
    public string autoTooltipText { get; set; }

    [Header("Interactable")]
    public bool yesKeyActivatesThis;

    /// <summary>
    /// Read only in controller mode, where a mainAction or accept press activates the element.
    /// </summary>
    public bool mainActionKeyActivatesThis;

    /// <summary>
    /// When set, a back press activates the element in any input system.
    /// </summary>
    public bool noKeyActivatesThis;

    /// <summary>
    /// When set, the StaticInput.ActionShortcutJump signal activates the element.
    /// </summary>
    public bool skipKeyActivatesThis;

    /// <summary>
    /// Key bound to this element; NONE turns the check off, and the key must also be valid for the
    /// current input system.
    /// </summary>
    public GameInput GameInput;

    /// <summary>
    /// Localization key for the tooltip title; the secondary text uses the same key with tp_
    /// replaced by tp2_, or with tp2_ prefixed if there is no tp_.
    /// </summary>
    public string autoTooltipKey;

    /// <summary>
    /// While kept pressed, a toggleable element leaves its Button enabled; any other element has
    /// its Button disabled (see KeepPressed).
    /// </summary>
    public bool isToggleable;

    public UISfxType uiSfx;

    /// <summary>
    /// Seconds of continuous hover before EnterSlow fires once.
    /// </summary>
    private static float TIME_FOR_SLOW_HOVER = 0.2f;

    // Hover
    private float timeHovering;

    /// <summary>
    /// Set and cleared only through ActionEnter and ActionExit, so Enter and Exit each run once per
    /// hover.
    /// </summary>
    private bool isHovering; // I don't want to call OnPointerExit on Activate, because it's needed for when you're already hovering on appearance

    private bool isHoveringSlow;

    // Pressed
    private Sprite originalSprite;

    /// <summary>
    /// Pressed state kept by KeepPressed; it also lets KeepPressed release an element that can no
    /// longer interact.
    /// </summary>
    private bool _isKeptPressed;

    /// <summary>
    /// Sibling Button fetched in Awake; it may be null, so most uses check for it first.
    /// </summary>
    [SerializeField, HideInInspector]
    private Button button;

    protected bool isHolding;
    
    /// <summary>
    /// Both components are created lazily by the Connect methods with GetOrAddComponent and then
    /// reused.
    /// </summary>
    private Ref<ActivateAgepedia> ActivateAgepedia;

    private Ref<OhTooltip> HoverTooltip;

    public override void Awake()
    {
        base.Awake();

        button = GetComponent<Button>();

        if (button != null)
        {
            bool found = false;
            // Looks for a persistent onClick entry that already calls Activate, so that adding the
            // runtime listener does not make one click call Activate twice.
            for (int i = 0; i < button.onClick.GetPersistentEventCount(); i++)
            {
                if (button.onClick.GetPersistentTarget(i) != null && button.onClick.GetPersistentMethodName(i) == "Activate")
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                button.onClick.AddListener(Activate);
            }

            // Records the button's starting sprite so that KeepPressed(false) can restore it.
            if (originalSprite == null)
            {
                originalSprite = button.image != null ? button.image.sprite : null;
            }
        }
    }

    // Update is called once per frame
    public virtual void Update()
    {
        // While a special focus is active, elements without ignoreInputBlocking skip all input
        // handling, hover timing included.
        if (FocusGroupStatics.InSpecialFocus && !ignoreInputBlocking) { return; }

        // Each check below calls Activate on its own, so a frame that meets several conditions can
        // activate the element more than once.
        if (GameInput != GameInput.NONE
            && StaticInput.IsKeyValidForSystem(GameInput, StaticInput.CurrentInputSystem)
            && CanInteract() && StaticInput.InputDown(GameInput))
        {
            Activate();
        }

        // Controller only: either the main action or accept counts as a press.
        if (StaticInput.CurrentInputSystem == InputSystem.Controller
            && mainActionKeyActivatesThis
            && (StaticInput.InputDown(global::GameInput.mainAction)
                || StaticInput.InputDown(global::GameInput.accept))
            && CanInteract())
        {
            Activate();
        }

        if (skipKeyActivatesThis && StaticInput.ActionShortcutJump && CanInteract())
        {
            Activate();
        }

        if (noKeyActivatesThis && StaticInput.InputDown(global::GameInput.back) && CanInteract())
        {
            Activate();
        }

        // Hover time builds up frame by frame until it passes 0.2 s, about a dozen frames at 60
        // fps, and then EnterSlow fires once per hover.
        if (isHovering && !isHoveringSlow)
        {
            timeHovering += Time.deltaTime;
            if (!isHoveringSlow && timeHovering > TIME_FOR_SLOW_HOVER)
            {
                isHoveringSlow = true;
                EnterSlow();
            }
        }

        // The secondary action key fires ActivateSide only while the element is hovered.
        if (isHovering && StaticInput.InputDown(global::GameInput.secondaryAction))
        {
            ActivateSide();
        }
    }

    public override bool CanInteract()
    {
        // A Button that exists but is not interactable blocks interaction before the base checks
        // run.
        if (button.NotNull() &&!button.interactable)
        {
            if(verbose) { Debug.Log("BUTTON FOR " + name + " is not interactable"); }
            return false;
        }

        return base.CanInteract();
    }

    /// <summary>
    /// With changeEnabledToo, this also enables or disables the Button component itself; without a
    /// Button it does nothing.
    /// </summary>
    public void SetInteractable(bool choice, bool changeEnabledToo = false)
    {
        if (button.NotNull())
        {
            button.interactable = choice;
            if (changeEnabledToo)
            {
                button.enabled = choice;
            }
        }
    }

    // --------------

    public void TogglePressed()
    {
        // Marks the element toggleable from now on, so its Button stays enabled while pressed,
        // then flips the kept-pressed state.
        isToggleable = true;
        KeepPressed(!_isKeptPressed);
    }

    public bool IsKeptPressed()
    {
        return _isKeptPressed;
    }

    public void KeepPressed(bool choice, bool forced = false)
    {
        // Unless forced, an element that cannot interact can change state only while it is kept
        // pressed, so it can be released but not newly pressed.
        if (!forced && !CanInteract() && !_isKeptPressed) return;

        _isKeptPressed = choice;

        // Captures the starting sprite if Awake did not record one, before it is replaced below.
        if (button.NotNull() && originalSprite.IsNull())
        {
            originalSprite = button.image.NotNull() ? button.image.sprite : null;
        }

        if (verbose)
        {
            Debug.Log($"Set as kept pressed {name}: {choice}", gameObject);
        }

        // When pressed, the Button's pressed sprite becomes both sprite and override; a
        // non-toggleable Button is also disabled so it stops reacting, while a toggleable one
        // stays enabled.
        if (_isKeptPressed)
        {
            if (button.NotNull())
            {
                if (isToggleable)
                {
                    if (button.enabled == false) { button.enabled = true; }
                    button.image.sprite = button.spriteState.pressedSprite;
                    button.image.overrideSprite = button.spriteState.pressedSprite;
                }
                else
                {
                    if (button.enabled == true) { button.enabled = false; }
                    button.image.sprite = button.spriteState.pressedSprite;
                    button.image.overrideSprite = button.spriteState.pressedSprite;
                }
            }
        }
        else
        {
            // When released, the recorded sprite is restored, the override is cleared and the
            // Button is re-enabled, whatever isToggleable is.
            if (button.NotNull())
            {
                if (isToggleable)
                {
                    if (button.enabled == false) { button.enabled = true; }
                    button.image.sprite = originalSprite;
                    button.image.overrideSprite = null;
                }
                else
                {
                    if (button.enabled == false) { button.enabled = true; }
                    button.image.sprite = originalSprite;
                    button.image.overrideSprite = null;
                }
            }
        }

        if (verbose)
        {
            Debug.Log($"INTERACTABLE: {button.interactable}");
        }

        if (verbose)
        {
            Debug.Log($"OVERRIDE SPRITE: {button.image.overrideSprite}");
        }
    }

    // --------------
    public virtual void Enter()
    {
    }

    public virtual void EnterSlow()
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void Activate()
    {
    }

    public virtual void ActivateSide()
    {
    }

    /// <summary>
    /// Sets isHolding for subclasses; OnPointerDown calls this.
    /// </summary>
    public virtual void ActivateDown()
    {
        isHolding = true;
    }

    public virtual void ActivateUp()
    {
    }

	public void OnPointerEnter (PointerEventData eventData)
    {
        // In controller mode, pointer events that do not come from the controller are ignored.
        if (StaticInput.CurrentInputSystem == InputSystem.Controller && !InputFocusGroupNonGeneric.IsEventDataController(eventData))
        {
            return;
        }

        ActionEnter();

        // text is the tooltip title and text2 its secondary line.
        string text = string.Empty;
        string text2 = string.Empty;

        if (!string.IsNullOrEmpty(autoTooltipKey))
        {
            // The secondary text from autoTooltipKey is set first and may be replaced below.
            text2 = LocalizationEngine.GetTextOrNone(
                autoTooltipKey.Contains("tp_") ? autoTooltipKey.Replace("tp_", "tp2_") : "tp2_" + autoTooltipKey);
        }

        // LogicTooltipText takes priority and "NONE" suppresses it. An empty title also clears the
        // secondary text; otherwise LogicTooltipText2 replaces the secondary text.
        if (!string.IsNullOrEmpty(LogicTooltipText))
        {
            text = LogicTooltipText;
            if (text == "NONE")
            {
                text = string.Empty;
            }

            if (text.IsNullOrEmpty())
            {
                text2 = string.Empty;
            }
            else
            {
                text2 = LogicTooltipText2;
            }
        }
        else if (!string.IsNullOrEmpty(autoTooltipKey))
        {
            // Without logic text, the localized autoTooltipKey gives the title, and
            // autoTooltipText is the last fallback.
            text = LocalizationEngine.GetText(autoTooltipKey);
        }
        else if (!string.IsNullOrEmpty(autoTooltipText))
        {
            text = autoTooltipText;
        }

        Game.I.toolTipPopUp.StartHover(this, text, text2);

        if (button != null) // We removed checking if interactable here, because some buttons (Hunt In The Initial Scene) would show it not interactable here.
        {
            button.OnPointerEnter(eventData);
        }

        if (Game.I.IsNotNull() && Game.I.cursorGui.IsNotNull())
        {
            // Shows the activate cursor while hovered; OnPointerExit calls ExitCursor to release
            // it.
            Game.I.cursorGui.EnterCursor(this, CursorType.ACTIVATE);
        }
    }

    /// <summary>
    /// During play, disabling the element runs the exit path with null event data, so its hover,
    /// tooltip and cursor state are cleared.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (Application.isPlaying)
        {
            OnPointerExit(null);
        }
    }

    public void OnPointerExit (PointerEventData eventData)
    {

        // Null event data, as sent from OnDisable, always passes this check.
        if (eventData != null && StaticInput.CurrentInputSystem == InputSystem.Controller && !InputFocusGroupNonGeneric.IsEventDataController(eventData))
        {
            return;
        }

        // Hover state is cleared before the Game checks, so Exit still runs when there is no Game
        // or the scene is a test scene.
        ActionExit();

        if (Game.I == null) return;

        // If in test scene, don't try to show tooltips.
        if (Game.I.TEST_SCENE) return;

        Game.I.toolTipPopUp.StopHover_OnElement(this);

        if (button != null && eventData != null) // We removed checking if interactable here, because some buttons (Hunt In The Initial Scene) would show it not interactable here.
        {
            button.OnPointerExit(eventData);
        }

        if (Game.I.cursorGui != null)
        {
            Game.I.cursorGui.ExitCursor(this);
        }
    }

    /// <summary>
    /// Subclasses override these to give dynamic tooltip text; an empty value falls back to
    /// autoTooltipKey or autoTooltipText.
    /// </summary>
    public virtual string LogicTooltipText
    {
        get { return ""; }
    }

    public virtual string LogicTooltipText2
    {
        get { return ""; }
    }

    public bool IsMouseHovering()
    {
        return isHovering;
    }

    public bool IsMouseHoveringSlow()
    {
        return isHoveringSlow;
    }

    /// <summary>
    /// Repeated enter events call Enter only once, and the hover timer restarts only on a new
    /// hover.
    /// </summary>
    private void ActionEnter()
    {
        if(!isHovering)
        {
            Enter();
            isHovering = true;
            timeHovering = 0;
        }
    }

    /// <summary>
    /// Clears both hover flags, so the next hover must wait the full slow-hover delay again.
    /// </summary>
    private void ActionExit()
    {
        if (isHovering)
        {
            Exit();
            isHovering = false;
            isHoveringSlow = false;
        }
    }

    /// <summary>
    /// Adds or reuses the agepedia and tooltip components, points them at ged, clears the tooltip
    /// key and sets the feedback object and info type.
    /// </summary>
    public void ConnectToAgepedia(IGEDFeedback ged, InfoType infoType)
    {
        if (ActivateAgepedia.isNull)
        {
            ActivateAgepedia.Set(this.GetOrAddComponent<ActivateAgepedia>());
        }

        if (HoverTooltip.isNull)
        {
            HoverTooltip.Set(this.GetOrAddComponent<OhTooltip>());
        }

        ActivateAgepedia.reference.def = ged.GDef;
        HoverTooltip.reference.key = string.Empty;
        HoverTooltip.reference.Fed = ged;
        HoverTooltip.reference.Info = infoType;

        HoverTooltip.reference.enabled = true;
    }

    /// <summary>
    /// Key-only tooltip; the component's Fed and Info are left as they were.
    /// </summary>
    public void ConnectTooltip(string key)
    {
        if (HoverTooltip.isNull)
        {
            HoverTooltip.Set(this.GetOrAddComponent<OhTooltip>());
        }

        HoverTooltip.reference.key = key;
        HoverTooltip.reference.enabled = true;
    }

    /// <summary>
    /// Uses the fixed key "unknown_game_element" together with the given info type.
    /// </summary>
    public void SetUnknownTooltip(IGEDFeedback ged, InfoType infoType)
    {
        if (HoverTooltip.isNull)
        {
            HoverTooltip.Set(this.GetOrAddComponent<OhTooltip>());
        }

        HoverTooltip.reference.key = "unknown_game_element";
        HoverTooltip.reference.Info = infoType;
        HoverTooltip.reference.enabled = true;
    }

    /// <summary>
    /// Touches only components that already exist: it clears the agepedia definition, then clears
    /// the tooltip's feedback and disables it, leaving its key and info unchanged.
    /// </summary>
    public void DisconnectAgepedia()
    {
        if (ActivateAgepedia.isSet)
        {
            ActivateAgepedia.reference.def = null;
        }

        if (HoverTooltip.isSet)
        {
            HoverTooltip.reference.Fed = null;
            HoverTooltip.reference.enabled = false;
        }
    }

    /// <summary>
    /// Pointer down and up go straight to ActivateDown and ActivateUp, with no input-system filter.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
	{
		ActivateDown ();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
        ActivateUp ();
	}
}
