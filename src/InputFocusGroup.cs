using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using I2.Loc;
using TMPro;
using UI.Utils;
using UI;

/// <summary>
/// Gather focusable elements
/// </summary>
public class InputFocusGroup<T> : InputFocusGroupNonGeneric where T : MonoBehaviour
{
	/// <summary>
	/// All gathered buttons
	/// </summary>
	List<T> btns = null;

	/// <summary>
	/// All gathered buttons
	/// </summary>
	public List<T> Buttons
	{
		get { return btns; }
	}

	/// <summary>
	/// Whether to gather inactive items per GetComponentsInChildren
	/// </summary>
	public bool GatherInactiveItems = true;

	[Header("Options 2")]
	/// <summary>
	/// Whether to consider disabled items to be focusable (not just inactive ones)
	/// </summary>
	public bool ConsiderDisabledItems = false;

	/// <summary>
	/// Whether to consider inactive items to be focusable
	/// </summary>
	public bool ConsiderInactiveItems = false;

	/// <summary>
	/// Whether the current focused item should remain the next time we start focusing
	/// </summary>
	public bool KeepLastButton = true;

	/// <summary>
	/// Focus automatically clicks on an item after selection
	/// </summary>
	public bool AutoClickOnSelection;

	/// <summary>
	/// Focus teleports the cursor - without any lerping
	/// </summary>
	public bool ForceTeleport;

	/// <summary>
	/// Close button that is marked as controller focused while this group is focused
	/// </summary>
	public CloseMessageMenuButton CloseButton;

	/// <summary>
	/// Button that is set as focused once there is no current button
	/// </summary>
	public T DefaultBtn;

	// ################################# Scroll 
	/// <summary>
	/// The scroll axis will move this scroll rect up and down.
	/// </summary>
	[Tooltip("The scroll axis will move this scroll rect up and down.")]
	public ScrollRect connectedScrollRect;

	/// <summary>
	/// Recycling list view whose auto scrolling is stopped when scrolling through the scroll axis
	/// </summary>
	public RecyclingListView connectedRecyclingListView;

	/// <summary>
	/// Scroll speed in case the it is driven through the scroll axis
	/// </summary>
	private float scrollSpeed = 0.1f;

	/// <summary>
	/// Not entering the KeepPress logic before the player holds for this long
	/// </summary>
	private float keepPressedThreshold = 0.35f;

	/// <summary>
	/// Delay between switching focus during keeped press
	/// </summary>
	private float keepPressedDelay = 0.2f;

	/// <summary>
	/// Whether the cursor is currently lerping to a focused item
	/// </summary>
	public static bool isLerping = true;

	/// <summary>
	/// Event data used for scrolling through the scroll axis
	/// </summary>
	private static PointerEventData fakeEventData = new PointerEventData(EventSystem.current);

	/// <summary>
	/// Awake
	/// </summary>
	public void Awake()
	{
		// Awake disables the group before registering it, so a group only runs Update once
		// StartFocusing enables it.
		StopFocusing();

		// add myself to existing focus groups
		// this happend for the agepedia category tabs initialization
		FocusGroupStatics.AllGroups.Add(this);
	}

	/// <summary>
	/// Current focused button
	/// </summary>
	public T Current
	{
		get { return currentBtn; }
		set { currentBtn = value; }
	}

	/// <summary>
	/// Weight for the side when evaluation which item is on the right from the actual one (side means like really 90 degree direction)
	/// </summary>
	public float sideWeightX = 5f;
	/// <summary>
	/// Weight for the side when evaluation which item is on the right from the actual one (side means like really 90 degree direction)
	/// </summary>
	public float sideWeightY = 5f;

	/// <summary>
	/// Start focusing on any available item - no specifically
	/// </summary>
	public override void StartFocusing()
	{
		StartFocusing(null);
	}

	/// <summary>
	/// Start focusing on a particular item
	/// </summary>
	public void StartFocusing(T btn)
	{
		// This is recorded before the mouse check, so a mouse user still leaves this group as the
		// last one to resume.
		StaticInput.lastFocusGroup = this;
		if (DConfig.I.verboseInput) Cat.Debug.LogError("SET LAST FOCUS GROUP: " + name);

		StaticInput.SwitchToActionSetHandle(ActionHandle);

		if (StaticInput.CurrentInputSystem == StaticInput.InputSystem.Mouse)
		{
			return;
		}

		// always show the cursor
		Game.I.cursorGui.Show();

		// The group may have been registered already in Awake; the Contains check keeps the list
		// free of duplicates.
		if (!FocusGroupStatics.AllGroups.Contains(this))
		{
			FocusGroupStatics.AllGroups.Add(this);
		}
		// Every group, including this one, is stopped first, so exactly one group is enabled and
		// has its current item exited before the new focus is set.
		for (int a = 0; a < FocusGroupStatics.AllGroups.Count; a++)
		{
			FocusGroupStatics.AllGroups[a].StopFocusing();
		}

		RefreshButtons();

		if (btn == null)
		{
			// A remembered item that is now inactive or disabled is not restored; the group falls
			// back to DefaultBtn, then to the first usable gathered item.
			if (KeepLastButton && currentBtn != null && currentBtn.isActiveAndEnabled)
			{
				btn = currentBtn;
			}
			else
			{
				if (DefaultBtn != null)
				{
					btn = DefaultBtn;
				}
				else
				{
					btn = btns.FirstOrDefault(x => x != null && (ConsiderInactiveItems || x.gameObject.activeInHierarchy) && (ConsiderDisabledItems || x.enabled));
				}
			}
		}

		enabled = true;

		FocusGroupStatics.CurrentlyFocused = this;

		// With nothing to focus on, the group stays enabled and marked as CurrentlyFocused, but
		// currentBtn keeps its old value.
		if (btn == null)
		{
			Cat.Debug.LogError("NO BUTTON FOUND AT ALL TO FOCUS ON!");
			if (Game.I.gamePhase == Game.GamePhase.PLAY_TIME)
			{
				Cat.Debug.LogError("FALLBACK TO GRID");
				Game.I.BuildingPlacementHandler.Focus(null);
			}
			return;
		}

		if (CloseButton != null)
		{
			Debug.LogError("FOCUS ON CLOSE BUTTON FOR " + CloseButton.message.name);
			CloseButton.ControllerFocused = true;
		}

		FocusOn(btn);
	}

	/// <summary>
	/// Refresh all buttons - gathering the focusable items among the children
	/// </summary>
	public void RefreshButtons()
	{
		// The list instance is reused and cleared rather than replaced, so code holding Buttons
		// sees the refresh.
		if (btns == null)
		{
			btns = new List<T>();
		}
		else
		{
			btns.Clear();
		}

		IEnumerable<T> items;

		if (ConsiderDisabledItems)
		{
			items = GetComponentsInChildren<T>(GatherInactiveItems);
		}
		else
		{
			// Disabled items are filtered out here, before ConsiderInList, unless
			// ConsiderDisabledItems is set.
			items = GetComponentsInChildren<T>(GatherInactiveItems).Where(b => b.enabled);
		}

		foreach (var b in items)
		{
			if (ConsiderInList(b))
			{
				btns.Add(b);
			}
		}
	}

	/// <summary>
	/// Virtual to consider things to add to the internal list, in addition to the life/enabled status.
	/// </summary>
	protected virtual bool ConsiderInList(T item)
	{
		return true;
	}

	/// <summary>
	/// Utility to focus on the button internally
	/// </summary>
	void FocusOn(T btn, bool _manualFocus = false)
	{
		if (StaticInput.CurrentInputSystem == StaticInput.InputSystem.Mouse)
		{
			return;
		}

		// The cursor follows the item until the mouse moves, which Update detects and uses to
		// clear this flag.
		focusControlsCursor = true;

		manualFocus = _manualFocus;

		// A null previous item means there is no sensible start position for a lerp, so the cursor
		// jumps instead.
		var wasNull = currentBtn == null;
		Exit(currentBtn);
		currentBtn = btn;

		// lerp cursor to new position
		if (wasNull || ForceTeleport)
		{
			SetCursorPos(currentBtn);
		}
		else
		{
			LerpPos(currentBtn);
		}

		// get scrollrect from possibly agepedia item
		if (btn is OptionUI)
		{
			// For these item types the scroll rect is always replaced by the item's parent one,
			// overriding any value set in the inspector.
			connectedScrollRect = btn.gameObject.GetComponentInParent<ScrollRect>();
		}

		if (btn is ResourcePopUpPool)
		{
			connectedScrollRect = btn.gameObject.GetComponentInParent<ScrollRect>();
		}

		if (connectedScrollRect != null)
		{
			var scrollRecEnsureVisible = connectedScrollRect.GetComponent<ScrollRectEnsureVisible>();
			if (scrollRecEnsureVisible != null)
			{
				// The scroll rect's own component scrolls the list so the new item is shown
				// centred.
				scrollRecEnsureVisible.CenterOnItem(currentBtn.transform as RectTransform, false);
			}
		}

		Enter(currentBtn);

		if (DConfig.I.verboseInput) Debug.LogError(string.Format("Focusing on {0}", btn), btn.gameObject);

		if (AutoClickOnSelection)
		{
			Click();
		}

		// The research tree items can only be navigated while the tree is open or opening;
		// otherwise control falls back to grid placement.
		if(btn is ResearchTreeInfoHover && !Game.I.researchTree.IsOpen && !Game.I.researchTree.IsAppearing)
		{
			Cat.Debug.LogError("Trying to focus on research tree instance but it is closed - FALLBACK TO GRID");
			Game.I.BuildingPlacementHandler.Focus(null);
		}
	}

	/// <summary>
	/// Overloadable method for lerping to the instance
	/// </summary>
	protected virtual void LerpPos(T target)
	{
		var currPos = Game.I.cursorGui.transform.position;
		// This converts from UI-camera world space through screen space into world-camera space,
		// because FollowPosFromUI is given world-camera positions.
		currPos = UIUtils.uiCamera.WorldToScreenPoint(currPos);
		currPos = UIUtils.worldCamera.ScreenToWorldPoint(currPos);

		isLerping = true;

		StartCoroutine(LerpPosCO(currPos, target));
	}

	private IEnumerator LerpPosCO(Vector3 startPos, T target)
	{
		yield return Game.I.cursorGui.ActionCO((v) =>
		{
			Game.I.cursorGui.FollowPosFromUI(v);
		}, 0.1f, startPos, () => target.transform.position);

		isLerping = false;
	}

	/// <summary>
	/// SetCursorDirectly
	/// </summary>
	protected virtual void SetCursorPos(T target)
	{
		SetCursorPos(target.transform.position);
	}


	/// <summary>
	/// Let the cursor follow the given position
	/// </summary>
	protected void SetCursorPos(Vector3 p)
	{
		Game.I.cursorGui.FollowPosFromUI(p);
	}

    /// <summary>
    /// Stop focusing
    /// </summary>
    public override void StopFocusing()
    {
		// This test only holds while this group is still the focused one, so the close button is
		// only cleared by the group that set it.
		if (FocusGroupStatics.CurrentlyFocused == this && CloseButton != null)
		{
			Debug.LogError("STOP FOCUS ON CLOSE BUTTON FOR " + CloseButton.message.name);
			CloseButton.ControllerFocused = false;
		}

		Exit(currentBtn);

		base.StopFocusing();
	}

	/// <summary>
	/// Trigger button exit event on item
	/// </summary>
	void Exit(T item)
	{
		if (item == null)
		{
			return;
		}

		var boards = item.GetComponents<IPointerExitHandler>();
		foreach (var b in boards)
		{
			b.OnPointerExit(ControllerEventData);
		}
	}

	/// <summary>
	/// Trigger button enter event on item
	/// </summary>
	void Enter(T item)
	{
		var boards = item.GetComponents<IPointerEnterHandler>();
		foreach (var b in boards)
		{
			b.OnPointerEnter(ControllerEventData);
		}

		var activator = item.GetComponentInChildren<ActivateAgepedia>();
		if (activator != null)
		{
			activator.OnPointerEnter(ControllerEventData);
		}
	}

	// ############################################ GameLoop 

	/// <summary>
	/// The current input buttonting item in the group
	/// </summary>
	T currentBtn;

	/// <summary>
	/// Whether the last navigation step moved the focus
	/// </summary>
	bool digitalTriggered;

	float digitalThresholdH;

	float digitalThresholdV;

	/// <summary>
	/// How long the navigation has been kept pressed
	/// </summary>
	float keepPressedTime;

	/// <summary>
	/// Whether the kept press logic has been entered
	/// </summary>
	bool keepPressedEntered;

	/// <summary>
	/// Whether the focus moves the cursor onto the current item
	/// </summary>
	bool focusControlsCursor;

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// Each check below ends the frame with no scrolling, clicking or navigation.
		if (StaticInput.BlockPostSwitch)
		{
			return;
		}

		if (paused)
		{
			return;
		}

		if (FocusGroupStatics.PauseFocusUpdate)
		{
			return;
		}

		if (FocusGroupStatics.InSpecialFocus && !IgnoreSpecialFocus)
		{
			return;
		}

		if (StaticInput.CurrentInputSystem == StaticInput.InputSystem.Mouse)
		{
			return;
		}

		// ################## Handle Scroll Rect 
		if (connectedScrollRect != null)
		{
			if (connectedScrollRect.vertical)
			{
				// The axis delta is scaled by 0.1 and added to the normalized position, so a delta
				// of 1 moves the list a tenth of its range per frame; Clamp01 keeps it within
				// 0..1.
				var speed = StaticInput.ScrollAxisDelta(true) * scrollSpeed;
				if (speed != 0)
				{
					// Notifying the scroll rect through OnScroll lets the recycling list stop its
					// own auto scrolling before the position is set directly.
					connectedScrollRect.OnScroll(fakeEventData);
					if (connectedRecyclingListView != null)
						connectedRecyclingListView.StopAutoScrolling();
				}

				connectedScrollRect.verticalNormalizedPosition =
					Mathf.Clamp01(connectedScrollRect.verticalNormalizedPosition + speed);
			}
			else
			{
				var speed = StaticInput.ScrollAxisDelta(false) * scrollSpeed;
				if (speed != 0)
				{
					connectedScrollRect.OnScroll(fakeEventData);
					if (connectedRecyclingListView != null)
						connectedRecyclingListView.StopAutoScrolling();
				}

				connectedScrollRect.horizontalNormalizedPosition =
					Mathf.Clamp01(connectedScrollRect.horizontalNormalizedPosition + speed);
			}
		}

		if (Game.I.cursorGui.MouseIsMoving)
		{
			focusControlsCursor = false;
		}

		if (currentBtn != null)
		{
			if (focusControlsCursor)
			{
				SetCursorPos(currentBtn);
			}

			if (StaticInput.ButtonMainDown)
			{
				Click();
			}
		}

		// ################## now the navigation 

		var right = StaticInput.DetectMove(GameInput.moveRight);
		var left = StaticInput.DetectMove(GameInput.moveLeft);
		var up = StaticInput.DetectMove(GameInput.moveUp);
		var down = StaticInput.DetectMove(GameInput.moveDown);

		var wantedMoveTo = new Vector2Int(0, 0);
		if (right)
		{
			wantedMoveTo.x += 1;
		}

		if (left)
		{
			wantedMoveTo.x -= 1;
		}

		if (up)
		{
			wantedMoveTo.y += 1;
		}

		if (down)
		{
			wantedMoveTo.y -= 1;
		}

		var horDetected = right || left;
		var verDetected = up || down;

		// Repeat timing for a held direction: the first repeat waits until 0.35 s of holding have
		// passed, and after that focus steps every 0.2 s. Releasing resets the timer.
		if (digitalTriggered)
		{
			if (horDetected || verDetected)
			{
				keepPressedTime += Time.deltaTime;
				if (!keepPressedEntered && keepPressedTime < keepPressedThreshold)
				{
					return;
				}

				if (keepPressedEntered && keepPressedTime < keepPressedDelay)
				{
					return;
				}

				keepPressedEntered = true;
				keepPressedTime = 0;
			}
			else
			{
				keepPressedEntered = false;
				keepPressedTime = 0;
			}
		}

		digitalTriggered = false;

		// remove all null elements (items can get destroyed)
		for (int a = btns.Count - 1; a >= 0; a--)
		{
			if (btns[a] == null)
			{
				btns.RemoveAt(a);
			}
		}

		if (currentBtn == null)
		{
			// If the list is empty this stays null, and navigation is skipped for this frame.
			currentBtn = btns.FirstOrDefault(x => x != null);
			if (currentBtn == null)
			{
				return;
			}
		}

		T rightBtn = default(T);
		T leftBtn = default(T);
		T upBtn = default(T);
		T downBtn = default(T);

		T downRight = default(T);
		T downLeft = default(T);
		T upRight = default(T);
		T upLeft = default(T);
		RetrieveNeighs(ref leftBtn, ref rightBtn, ref upBtn, ref downBtn, ref downRight, ref downLeft, ref upRight, ref upLeft);

		// draw the found neighbours for debugging
		var c = currentBtn.transform;
		if (leftBtn != null) Debug.DrawLine(c.position, leftBtn.transform.position, Color.white);
		if (rightBtn != null) Debug.DrawLine(c.position, rightBtn.transform.position, Color.black);
		if (upBtn != null) Debug.DrawLine(c.position, upBtn.transform.position, Color.yellow);
		if (downBtn != null) Debug.DrawLine(c.position, downBtn.transform.position, Color.cyan);

		if (downLeft != null) Debug.DrawLine(c.position, downLeft.transform.position, Color.red);
		if (downRight != null) Debug.DrawLine(c.position, downRight.transform.position, Color.blue);

		if (upLeft != null) Debug.DrawLine(c.position, upLeft.transform.position, Color.red);
		if (upRight != null) Debug.DrawLine(c.position, upRight.transform.position, Color.blue);

		// Horizontal input is set first and vertical overrides it; only when both axes are pressed
		// is the diagonal chosen.
		T chosen = default(T);

		// support for diagonals
		if (wantedMoveTo.x == 1)
		{
			chosen = rightBtn;
		}
		else if (wantedMoveTo.x == -1)
		{
			chosen = leftBtn;
		}

		if (wantedMoveTo.y == 1)
		{
			chosen = upBtn;
		}
		else if (wantedMoveTo.y == -1)
		{
			chosen = downBtn;
		}

		if (wantedMoveTo.x == 1 && wantedMoveTo.y == -1)
		{
			chosen = downRight;
		}
		else if (wantedMoveTo.x == -1 && wantedMoveTo.y == -1)
		{
			chosen = downLeft;
		}
		else if (wantedMoveTo.x == 1 && wantedMoveTo.y == 1)
		{
			chosen = upRight;
		}
		else if (wantedMoveTo.x == -1 && wantedMoveTo.y == 1)
		{
			chosen = upLeft;
		}

		// Pressing toward a side that has no neighbour leaves focus unchanged and does not start
		// the repeat timer.
		if (chosen != null)
		{
			FocusOn(chosen, true);
			digitalTriggered = true;
		}
	}

	/// <summary>
	/// Trigger a left click on the current button
	/// </summary>
	void Click()
	{
		var boards = currentBtn.GetComponents<IPointerClickHandler>();
		foreach (var b in boards)
		{
			b.OnPointerClick(new PointerEventData(EventSystem.current)
			{
				button = PointerEventData.InputButton.Left,
				position = UIUtils.CursorScreenPos
			});
		}
	}

	/// <summary>
	/// Retrieve neighbours to the current button
	/// </summary>
	protected virtual void RetrieveNeighs(ref T left, ref T right, ref T up, ref T down, ref T downRight, ref T downLeft, ref T upRight, ref T upLeft)
	{
		// Each best score starts at ±100000, a bound that any real offset beats, so the first
		// candidate on each side always wins.
		var l = -100000f;
		var r = 100000f;
		var u = 100000f;
		var d = -100000f;

		foreach (var otherBtn in btns)
		{
			if (otherBtn == currentBtn)
			{
				continue;
			}

			if (!otherBtn.gameObject.activeInHierarchy && !ConsiderInactiveItems)
			{
				continue;
			}

			if (!otherBtn.enabled && !ConsiderDisabledItems)
			{
				continue;
			}

			var diff = otherBtn.transform.position - currentBtn.transform.position;
			var x = diff.x;
			var y = diff.y;

			// The off-axis distance is added with the sign of x, times sideWeightX. With weight 5,
			// an item at (10, 2) scores 20 and one at (30, 0) scores 30, so the nearer one wins
			// the right slot even though it sits slightly higher.
			var similarityX = x + Mathf.Sign(x) * Mathf.Abs(y) * sideWeightX;
			var similarityY = y + Mathf.Sign(y) * Mathf.Abs(x) * sideWeightY;

			// horizontal 
			var foundNewLeftNeigh = x < 0f && similarityX >= l;
			var foundNewRightNeigh = x > 0f && similarityX <= r;

			// vertical 
			var foundNewDownNeigh = y < 0f && similarityY >= d;
			var foundNewUpNeigh = y > 0f && similarityY <= u;

			if (foundNewLeftNeigh)
			{
				l = similarityX;
				left = otherBtn;

				// A new side neighbour also becomes the default for both diagonals on that side; a
				// later item that beats both axes at once takes the diagonal below.
				downLeft = otherBtn;
				upLeft = otherBtn;
			}

			if (foundNewRightNeigh)
			{
				r = similarityX;
				right = otherBtn;

				downRight = otherBtn;
				upRight = otherBtn;
			}

			if (foundNewDownNeigh)
			{
				d = similarityY;
				down = otherBtn;

				downLeft = otherBtn;
				downRight = otherBtn;
			}

			if (foundNewUpNeigh)
			{
				u = similarityY;
				up = otherBtn;

				upRight = otherBtn;
				upLeft = otherBtn;
			}


			// diagonals
			if (foundNewLeftNeigh && foundNewDownNeigh)
			{
				downLeft = otherBtn;
			}

			if (foundNewRightNeigh && foundNewDownNeigh)
			{
				downRight = otherBtn;
			}

			if (foundNewLeftNeigh && foundNewUpNeigh)
			{
				upLeft = otherBtn;
			}

			if (foundNewRightNeigh && foundNewUpNeigh)
			{
				upRight = otherBtn;
			}
		}
	}
}
