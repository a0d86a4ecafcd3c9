/*
 * Slides a UI panel between off-screen positions and its anchored origin, pausing the game while
 * it is displayed and opening an input layer and focus group while it is open. Show and Hide
 * handle visibility: Show restores the original parent and pushes a pause when pausesFlow is set,
 * and Hide parks the panel above the screen, pulls that pause and may move the panel under the
 * hidden canvas. Every animation runs in the single coroutine held in movementCo, and Stop cancels
 * it before a new one starts. OpenMenu slides the panel in and MoveToTheMiddleCO marks it open.
 * CloseMessage starts the slide-out and calls SetClosed at once, and the slide-out coroutine calls
 * Hide when the panel lands.
 */
using System.Collections;
using Cat.Localization;
using UnityEngine;
using UnityEngine.Events;


public class MessagePanel : GameUIElement
{
	/// <summary>
	/// Parent that Show returns the panel to; filled from the scene parent in Awake when left
	/// unassigned.
	/// </summary>
	[SerializeField]
	private Transform originalParent;

	// ANIMATION

	public Direction appearDirection;
	/// <summary>
	/// Hides the panel in Awake, before the base class initialises.
	/// </summary>
	public bool startHidden;
	/// <summary>
	/// When set, Show pushes and Hide pulls a Pause; both are guarded by IsHidden, so pushes and
	/// pulls stay paired.
	/// </summary>
	public bool pausesFlow;
	public bool doNotReparentOnHidden;

	/// <summary>
	/// Set true when a slide-in or wobble finishes; slide-outs and relative moves clear it.
	/// </summary>
	protected bool clickable;
	private bool _moving;
	/// <summary>
	/// Open flag; SetOpen and SetClosed use it to open and close the input layer only once each,
	/// and the Place methods clear it directly.
	/// </summary>
	protected bool _open;
    protected bool _opening;

    public System.Action onOpen;
	public System.Action onClose;

	/// <summary>
	/// The running movement coroutine, or null; Stop is called before each StartCoroutine, so only
	/// one runs at a time.
	/// </summary>
	private Coroutine movementCo;
	/// <summary>
	/// True from the start of a slide-in until the next placement or slide-out. It blocks a second
	/// slide-in and is required by the bottom, left and right slide-outs.
	/// </summary>
	protected bool _isAppearing;

	public override void Awake()
	{
		// Captured before Hide, because Hide may reparent the panel under the hidden canvas and
		// the scene parent would then be lost.
		RefreshOriginalParent();

		if (startHidden)
		{
			Hide();
		}

		base.Awake();
	}

	protected void RefreshOriginalParent()
	{
		if (originalParent == null)
			originalParent = transform.parent;
	}

	public override void Hide()
	{
		if (IsHidden())
			return;

		this.PlaceOutOfSight();
		if (pausesFlow && Game.Ready)
			Pause.Pull();
		// With disableOnHidden false the object stays active and is only parked off-screen.
		gameObject.SetActiveFast(!disableOnHidden);

		// Reparenting waits for Game.Ready because the hidden canvas comes from Game.I.
		if (!doNotReparentOnHidden && Game.Ready)
			transform.SetParent(Game.I.interfaceRepositioner.hiddenCanvasTr);
    }

	public bool IsClickable()
	{
		return clickable;
    }

	public virtual void Initialise()
	{
		clickable = false;
        _open = false;
    }

	private void Stop()
	{
		if (movementCo != null)
		{
			StopCoroutine(movementCo);
			movementCo = null;
		}
	}

	/// <summary>
	/// Shifts the panel 200 units from wherever it is now, not from the centre; clickable is
	/// cleared and this movement does not set it again.
	/// </summary>
	public void PushUp()
	{
		Stop();
		movementCo = StartCoroutine(MoveRelativeCO(Vector3.up * 200));
	}

	public void PushDown()
	{
		Stop();
		movementCo = StartCoroutine(MoveRelativeCO(Vector3.down * 200));
	}

	public void MoveInTheMiddleLaterFromTop(float dt)
	{
		this.InvokeM(MoveToTheMiddleFromTop, dt);
	}

	public void MoveInTheMiddleLaterFromBot(float dt)
	{
		this.InvokeM(MoveToTheMiddleFromBot, dt);
    }

    /// <summary>
    /// Returns early while a slide-in is running or the panel is shown. Otherwise it places the
    /// panel a screen height below centre and animates it up.
    /// </summary>
    public void MoveToTheMiddleFromBot()
    {
		if (_isAppearing)
			return;
		
		Show();
		gameObject.SetActiveFast(true);
        Game.I.SetPaused(true);
        PlaceOutBottom();
		gameObject.SetActiveFast(true);

        Stop();
        _isAppearing = true;
        movementCo = StartCoroutine(MoveToTheMiddleCO());
    }

	/// <summary>
	/// The game is unpaused when the slide starts, not when it lands. Unlike the bottom, left and
	/// right slide-outs, there is no _isAppearing or active check here.
	/// </summary>
	public void MoveOutOfSightTop()
	{
		Stop();
        movementCo = StartCoroutine(MoveOutOfSightTopCO());
		Game.I.SetPaused(false);
	}

    protected void MoveOutOfSightBottom()
    {
		// Only a panel that has slid in, and has not yet started leaving, may slide out; a
		// coroutine cannot be started on an inactive object.
		if (!_isAppearing)
			return;
		if (!gameObject.activeSelf)
			return;

		Stop();
        movementCo = StartCoroutine(MoveOutOfSightBottomCO());
        Game.I.SetPaused(false);
    }

	private void MoveOutOfSightLeft()
	{
		if (!_isAppearing)
			return;
		if (!gameObject.activeSelf)
			return;

		Stop();
		movementCo = StartCoroutine(MoveOutOfSightLeftCO());
		Game.I.SetPaused(false);
	}

	private void MoveOutOfSightRight()
	{
		if (!_isAppearing)
			return;
		if (!gameObject.activeSelf)
			return;

		Stop();
		movementCo = StartCoroutine(MoveOutOfSightRightCO());
		Game.I.SetPaused(false);
	}

	/// <summary>
	/// Pauses the game and plays a short bob in place; the wobble ends by marking the panel open.
	/// </summary>
	public void WobbleInTheMiddle()
	{
		Game.I.SetPaused(true);

		Stop();
		movementCo = StartCoroutine(WobbleInTheMiddleCO());
	}

	protected void MoveInFromLeft()
	{
		if (_isAppearing)
			return;

		PlaceOutLeft();
		InternalMoveToTheMiddleStart();
	}

	protected void MoveInFromRight()
	{
		if (_isAppearing)
			return;

		PlaceOutRight();
		InternalMoveToTheMiddleStart();
	}

	public void MoveToTheMiddleFromTop()
	{
		if (_isAppearing)
			return;

		PlaceOutTop();
		InternalMoveToTheMiddleStart();
	}

	private void InternalMoveToTheMiddleStart()
	{
		Game.I.SetPaused(true);

		Stop();
		Show();
        if (!gameObject.activeSelf)
            Show();

		InternalMoveToTheMiddle();
    }

	private void InternalMoveToTheMiddle()
	{
		Stop();
		_isAppearing = true;
		movementCo = StartCoroutine(MoveToTheMiddleCO());
	}


	/// <summary>
	/// One full screen height is the off-screen offset on every axis; on a 1920x1080 screen
	/// PlaceOutRight puts the panel at x = 1080 and PlaceOutTop at y = 1080.
	/// </summary>
	public static int messagePanelDisappearDistance => Screen.height;

	private IEnumerator MoveOutOfSightTopCO()
	{
		yield return MoveToPosCO((Vector3.up * messagePanelDisappearDistance));
		_open = false;
		Hide();
	}

	private IEnumerator MoveOutOfSightBottomCO()
	{
		yield return MoveToPosCO((Vector3.down * messagePanelDisappearDistance));
		_open = false;
		Hide();
    }

	private IEnumerator MoveOutOfSightLeftCO()
	{
		yield return MoveToPosCO((Vector3.left * messagePanelDisappearDistance));
		_open = false;
		Hide();
	}

	private IEnumerator MoveOutOfSightRightCO()
	{
		yield return MoveToPosCO((Vector3.right * messagePanelDisappearDistance));
		_open = false;
		Hide();
	}

	/// <summary>
	/// Each frame t grows by deltaTime/period, so a 0.5 s period at 60 fps takes about 30 frames.
	/// LerpUnclamped lets the curve overshoot the target. The loop exits with t just above 1, and
	/// the final SetPos snaps exactly to the target. InstantPopups skips the loop and jumps
	/// straight there.
	/// </summary>
	private IEnumerator MoveToPosCO(Vector3 to)
	{
		if (verbose)
			Debug.Log($"Moving {name} to {to}");
		// Clearing _isAppearing here makes a repeated slide-out request return early while this
		// one runs.
		_isAppearing = false;
		clickable = false;
		Vector3 p1 = this.GetAnchoredPos();
		var p2 = to;
		var t = 0f;
		var period = GConfig.I.messagePanelAppearPeriod;
		_moving = true;

		if (!TConfig.I.InstantPopups)
		{
			while (t <= 1f)
			{
				t += Time.deltaTime / period;
				var x = GConfig.I.messageDisappearCurve.Evaluate(t);
				SetPos(Vector3.LerpUnclamped(p1, p2, x), true);

				yield return null;
			}
		}
		
		_moving = false;

		SetPos(p2, false);

		if (verbose)
			Debug.Log("Finished moving " + name);
	}


	public bool IsAppearing => _isAppearing;

	private IEnumerator MoveToTheMiddleCO()
	{
		if (verbose)
			Debug.Log($"Moving to middle " + name);
		_isAppearing = true;

        // SetOpen waits one frame, so IsOpen and OpenMenuCO turn true only on the frame after the
        // slide-in starts.
        yield return null;
        SetOpen();

        Vector3 p1 = this.GetAnchoredPos();
		var p2 = Vector3.zero;
		var t = 0f;
		var period = GConfig.I.messagePanelAppearPeriod;
		_moving = true;

		var playedAudio = false;
		Game.I.audioController.Play("ui_swosh", 0f, 0.1f, false, false, 1f, false, SfxType.UI, false);

		if (!TConfig.I.InstantPopups)
		{
			while (t <= 1f)
			{
				t += Time.deltaTime / period;
				var x = GConfig.I.messageAppearCurve.Evaluate(t);
				SetPos(Vector3.LerpUnclamped(p1, p2, x), true);

				// The thump plays once, when the slide passes 60% of its period; with
				// InstantPopups the loop is skipped and only the swosh plays.
				if (t > 0.6f && !playedAudio)
				{
					playedAudio = true;
					Game.I.audioController.Play("ui_thump_2", 0f, 0.1f, false, false, 1f, false, SfxType.UI, false);
				}

				yield return null;
			}
		}

		_moving = false;
		SetPos(p2, false);
		// The panel becomes clickable only once it has reached the centre.
		clickable = true;

		if (verbose)
			Debug.Log($"Finished to middle " + name);
    }

	/// <summary>
	/// Uses a fixed 0.25 s period that ignores config and InstantPopups. sin(t·π) goes 0 → 1 → 0,
	/// so the panel rises up to 50 units and returns to where it started.
	/// </summary>
	protected IEnumerator WobbleInTheMiddleCO()
	{
		_isAppearing = true;

		Vector3 p1 = this.GetAnchoredPos();
		var t = 0f;
		var period = 0.25f;
		_moving = true;

		while (t <= 1f)
		{
			t += Time.deltaTime / period;
			var x = Mathf.Sin(t * Mathf.PI);
			SetPos(p1 + (x * Vector3.up * 50), true);

			yield return null;
		}

		_moving = false;
		SetPos(p1, false);
		clickable = true;

		SetOpen();
	}

	private IEnumerator MoveRelativeCO(Vector3 relativePos)
	{
		clickable = false;
		Vector3 p1 = this.GetAnchoredPos();
		var p2 = p1 + relativePos;
		var t = 0f;
		var period = GConfig.I.messagePanelAppearPeriod;
		_moving = true;

		while (t <= 1f)
		{
			t += Time.deltaTime / period;
			var x = GConfig.I.messageAppearCurve.Evaluate(t);
			SetPos(Vector3.LerpUnclamped(p1, p2, x), true);

			yield return null;
		}

		_moving = false;
		SetPos(p2, false);
	}

	/// <summary>
	/// Sets _open directly, so SetOpen's input layer and focus handling do not run, and a later
	/// SetOpen returns early.
	/// </summary>
	public void PlaceInTheMiddle()
	{
		_open = true;
		SetPos(new Vector3(0, 0, 0), false);
	}

	/// <summary>
	/// Parks the panel above the screen and clears _open without calling SetClosed.
	/// </summary>
	public void PlaceOutOfSight()
	{
		_isAppearing = false;
		PlaceOutTop();
	}

	public void PlaceOutTop()
	{
		_isAppearing = false;
		_open = false;
		SetPos(new Vector3(0, messagePanelDisappearDistance, 0), false);
	}


	public void PlaceOutBottom()
	{
		_isAppearing = false;
		_open = false;
		SetPos(new Vector3(0, -messagePanelDisappearDistance, 0), false);
	}

	public void PlaceOutRight()
	{
		_isAppearing = false;
		_open = false;
		SetPos(new Vector3(messagePanelDisappearDistance, 0, 0), false);
	}

	public void PlaceOutLeft()
	{
		_isAppearing = false;
		_open = false;
		SetPos(new Vector3(-messagePanelDisappearDistance, 0, 0), false);
	}

	public void CloseMessageNoClear()
	{
		if (!_open)
			return;
		CloseMessage(false);
	}

	public bool CanClose(bool forceClear = false)
	{
        if (!_open)
            return false;
		if (IsMoving() && !_open && !forceClear)
			return false;

		return true;
    }

    public virtual void CloseMessage(bool forceClear = false)
	{
		if (!CanClose(forceClear))
			return;

		// onClose fires before the slide-out starts, and the panel is always sent downward.
		onClose.Trigger();
		CloseMessageDirection(Direction.S, forceClear);
		
        if (DConfig.I.verboseInput)
            Debug.LogError("CLOSING PANEL: " + name, gameObject);
	}

	private void CloseMessageDirection(Direction dir, bool forceClear = false)
	{
		if (!_open)
			return;

        Game.I.audioController.Play("ui_menu_close", 0f, 0f, false, false, 1f, false, SfxType.UI, false);

		// forceClear snaps the panel above the screen with no animation and without calling Hide.
		if (forceClear)
			PlaceOutOfSight();
		else
        {
			switch (dir)
			{
				// N moves nothing, but SetClosed below still runs.
				case Direction.N:
					break;
				case Direction.S:
					MoveOutOfSightBottom();
					break;
				case Direction.E:
					MoveOutOfSightRight();
					break;
				case Direction.W:
					MoveOutOfSightLeft();
					break;
			}
		}
        
        // Runs right after the slide-out starts, so input is released while the panel is still
        // moving.
        SetClosed();
    }

	public bool IsMoving()
	{
		return _moving;
    }

	public override void Show()
	{
		if (!IsHidden())
			return;

		if (pausesFlow)
			Pause.Push();

		ReassignOriginalParent();
        base.Show();
	}

	private void ReassignOriginalParent()
	{
		if (doNotReparentOnHidden)
			return;

		var tr = transform;
		tr.SetParent(originalParent);
		// Scale is reset to one and the panel is moved last among its siblings, so it draws above
		// them.
		tr.localScale = Vector3.one;
		tr.SetAsLastSibling();
	}

	private void SetOpen()
	{
		// Guarded by _open, so the input layer is opened once per open period.
		if (_open)
			return;
		_open = true;

		InputEnabler.Instance.OpenLayer(uiInputLayer);

		if(!SkipAutoFocusOnGroup)
		{
			if (FocusGroupRef.isNull)
			{
				// Inactive children are searched too, and the first group found is cached in
				// FocusGroupRef for later opens and closes.
				var fg = GetComponentInChildren<InputFocusGroupNonGeneric>(true);
				if(fg != null)
				{
					FocusGroupRef.Set(fg);
				}
			}

			if(FocusGroupRef.isSet)
			{
				StaticInput.AddToStackAndFocus(FocusGroupRef.reference);
			}
        }
    }

    private void SetClosed()
    {
		if (!_open)
			return;
		_open = false;

		InputEnabler.Instance.CloseLayer(uiInputLayer);

		if (!SkipAutoFocusOnGroup)
		{
            if (FocusGroupRef.isNull)
            {
                // Here only active children are searched.
                var fg = GetComponentInChildren<InputFocusGroupNonGeneric>();
                if (fg != null)
                {
                    FocusGroupRef.Set(fg);
                }
            }

			// If no earlier focus group can be restored from the stack, focus on this panel's
			// group is forcibly stopped.
			if(FocusGroupRef.isSet && !StaticInput.RevertToLastInStack())
            {
                StaticInput.ForceInGameStopFocusOn(FocusGroupRef.reference);
            }
        }
	}

	/// <summary>
	/// OpenMenu is called without skipAnimation, so the loop waits at least one frame unless the
	/// panel was already open.
	/// </summary>
	public IEnumerator OpenMenuCO()
	{
		OpenMenu();
        while (!IsOpen)
            yield return null;
	}

	public bool IsOpen => _open;


	public bool SkipAutoFocusOnGroup = false;
	public Ref<InputFocusGroupNonGeneric> FocusGroupRef;
    public bool disableOnHidden = true;

    public virtual void OpenMenu(bool skipAnimation = false)
	{
		if (_open)
			return;

		ReassignOriginalParent();
		
		if (skipAnimation)
		{
			PlaceInTheMiddle();
		}
		else
        {
			// Only N and S are supported; any other appearDirection throws before onOpen fires.
			switch (appearDirection)
			{
				case Direction.N:
					MoveToTheMiddleFromTop();
					break;
				case Direction.S:
					MoveToTheMiddleFromBot();
					break;
				default:
					throw new System.ArgumentOutOfRangeException();
			}
		}
		
		
        // onOpen fires as soon as the slide-in starts, not when it finishes.
        onOpen.Trigger();
    }

}
