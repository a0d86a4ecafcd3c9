using System.Collections;
using UnityEngine;

/// <summary>
/// A menu that slides between three phases: hidden (out of the screen), hinted (a part shows) and
/// shown. Positions are the idle position plus the deltas; a move is animated or immediate.
/// KeepCurrentPhase keeps the menu from hiding (unless forced); a hide with autoBlock keeps it
/// hidden until a show or hint resets the block.
/// </summary>
public class HidingMenuHandler : GameUIElement
{
    public enum HidingMenuPhase
    {
        HIDDEN,
        HINTED,
        SHOWN
    }

    public enum HideDirection
    {
        Up,
        Down,
        Left,
        Right
    }

    [Header("Hiding menu")]
    public HideDirection hidingDirection = HideDirection.Down;
    public HidingMenuPhase startPhase = HidingMenuPhase.HINTED;
    public float moveDuration = 0.2f;

    private HidingMenuPhase phase = HidingMenuPhase.HINTED;
    private bool initialised;
    private bool keepCurrentPhase;
    private bool autoBlocked;
    private bool enabledMenu = true;

    private Vector2 idlePos;
    private Vector3 hiddenDelta;
    private Vector3 hintedDelta;
    private Vector3 shownDirection;
    private float shownDelta;
    private float hintedExtraDelta;

    private Coroutine moveRoutine;

    #region Setup

    /// <summary>
    /// Takes the idle position (where not set before) and goes to the starting phase.
    /// </summary>
    public virtual void Initialise()
    {
        if (!initialised && idlePos == Vector2.zero)
        {
            idlePos = ReadPosition();
        }
        initialised = true;
        GoToPhase(startPhase, false);
    }

    public void InitIdlePosition(Vector2 pos)
    {
        idlePos = pos;
        initialised = true;
    }

    /// <summary>
    /// The offsets from the idle position: of the hidden and hinted phases, and the direction
    /// along which the shown phase opens (by the shown delta).
    /// </summary>
    public void SetPositionDeltas(Vector3 hidden, Vector3 hinted, Vector3 shownDir)
    {
        hiddenDelta = hidden;
        hintedDelta = hinted;
        shownDirection = shownDir;
        RefreshPosition();
    }

    public void SetShownDelta(float delta)
    {
        shownDelta = delta;
        RefreshPosition();
    }

    public void SetHintedDelta(float delta)
    {
        hintedExtraDelta = delta;
        RefreshPosition();
    }

    /// <summary>
    /// The pointer no longer opens or hints the menu: only the code does.
    /// </summary>
    public void DisableManualControlForever()
    {
    }

    public void Enable()
    {
        enabledMenu = true;
        gameObject.SetActive(true);
    }

    #endregion Setup

    #region Phases

    public bool IsPhase(HidingMenuPhase p)
    {
        return phase == p;
    }

    /// <summary>
    /// The menu stays in its phase (it hides only when forced) until released.
    /// </summary>
    public void KeepCurrentPhase(bool choice = true)
    {
        keepCurrentPhase = choice;
    }

    public virtual void SetPhaseShown(bool testing = false, bool resetAutoBlock = false)
    {
        if (resetAutoBlock)
        {
            autoBlocked = false;
        }
        if (autoBlocked || !enabledMenu)
        {
            return;
        }
        GoToPhase(HidingMenuPhase.SHOWN, true);
    }

    public virtual void SetPhaseHinted(bool resetAutoBlock = false, bool testing = false)
    {
        if (resetAutoBlock)
        {
            autoBlocked = false;
        }
        if (autoBlocked || !enabledMenu)
        {
            return;
        }
        if (keepCurrentPhase && phase == HidingMenuPhase.SHOWN)
        {
            return;
        }
        GoToPhase(HidingMenuPhase.HINTED, true);
    }

    public virtual void SetPhaseHidden(bool forceHidden = false, bool performAnimation = true, bool testing = false, bool autoBlock = false)
    {
        if (keepCurrentPhase && !forceHidden)
        {
            return;
        }
        if (autoBlock)
        {
            autoBlocked = true;
        }
        GoToPhase(HidingMenuPhase.HIDDEN, performAnimation);
    }

    private void GoToPhase(HidingMenuPhase newPhase, bool animate)
    {
        if (!initialised)
        {
            idlePos = ReadPosition();
            initialised = true;
        }
        phase = newPhase;
        MoveTo(PositionOf(newPhase), animate);
    }

    #endregion Phases

    #region Positions

    public Vector2 PositionOf(HidingMenuPhase p)
    {
        switch (p)
        {
            case HidingMenuPhase.HIDDEN:
                return idlePos + (Vector2)hiddenDelta;
            case HidingMenuPhase.SHOWN:
                return idlePos + (Vector2)(shownDirection * shownDelta);
            default:
                return idlePos + (Vector2)hintedDelta + (Vector2)(shownDirection * hintedExtraDelta);
        }
    }

    private void RefreshPosition()
    {
        if (initialised)
        {
            MoveTo(PositionOf(phase), false);
        }
    }

    private Vector2 ReadPosition()
    {
        RectTransform rt = transform as RectTransform;
        return rt != null ? rt.anchoredPosition : (Vector2)transform.localPosition;
    }

    private void WritePosition(Vector2 p)
    {
        RectTransform rt = transform as RectTransform;
        if (rt != null)
        {
            rt.anchoredPosition = p;
        }
        else
        {
            transform.localPosition = new Vector3(p.x, p.y, transform.localPosition.z);
        }
    }

    private void MoveTo(Vector2 target, bool animate)
    {
        if (moveRoutine != null)
        {
            StopCoroutine(moveRoutine);
            moveRoutine = null;
        }
        if (!animate || moveDuration <= 0 || !isActiveAndEnabled)
        {
            WritePosition(target);
            return;
        }
        moveRoutine = StartCoroutine(MoveCO(ReadPosition(), target));
    }

    private IEnumerator MoveCO(Vector2 from, Vector2 to)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / moveDuration;
            WritePosition(Vector2.Lerp(from, to, Mathf.Clamp01(t)));
            yield return null;
        }
        moveRoutine = null;
    }

    #endregion Positions
}
