using System.Collections;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// The game's cursor: it follows the mouse, or the focus of the keys (controller), takes the look
/// of what it is over, and pops short texts (why something cannot be done) beside it for a while.
/// </summary>
public class CursorGui : GameUIElement
{
    public TextUI popTextUI;

    /// <summary>
    /// How long a popped text stays.
    /// </summary>
    public float popTextDuration = 2f;

    public InteractableUIElement HoveredElement { get; private set; }

    private Vector3 lastMousePosition;
    private int lastMouseFrame = -1;
    private bool mouseMoved;
    private Coroutine popRoutine;

    /// <summary>
    /// The OS mouse moved in the last frame.
    /// </summary>
    public bool OSMouseIsMoving
    {
        get
        {
            RefreshMouse();
            return mouseMoved;
        }
    }

    /// <summary>
    /// The player moves the mouse (which takes the cursor back from the focus).
    /// </summary>
    public bool MouseIsMoving
    {
        get { return OSMouseIsMoving; }
    }

    private void RefreshMouse()
    {
        if (lastMouseFrame == Time.frameCount)
        {
            return;
        }
        lastMouseFrame = Time.frameCount;
        Vector3 p = Input.mousePosition;
        mouseMoved = p != lastMousePosition;
        lastMousePosition = p;
    }

    private void Update()
    {
        RefreshMouse();
        StaticInput.DetectInputSystem(mouseMoved);
        if (StaticInput.CurrentInputSystem == InputSystem.Mouse && mouseMoved)
        {
            transform.position = Input.mousePosition;
        }
    }

    public override void SetPos(Vector3 p, bool moving = false)
    {
        transform.position = p;
    }

    /// <summary>
    /// Follows a position given in world (camera) space.
    /// </summary>
    public void FollowPosFromUI(Vector3 worldPos)
    {
        transform.position = worldPos;
    }

    public void UpdateSoftwareAnalogMousePositionWhereCursorIs()
    {
    }

    public void EnterCursor(InteractableUIElement element, CursorType type)
    {
        HoveredElement = element;
    }

    public void ExitCursor(InteractableUIElement element)
    {
        if (HoveredElement == element)
        {
            HoveredElement = null;
        }
    }

    /// <summary>
    /// Pops the localised text of the key beside the cursor.
    /// </summary>
    public void PopText(string key, params string[] parameters)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        PopRawText(LocalizationEngine.GetText(key, parameters));
    }

    public void PopRawText(string text)
    {
        if (popTextUI == null)
        {
            GameObject go = new GameObject("PopText");
            go.transform.SetParent(transform, false);
            popTextUI = go.AddComponent<TextUI>();
        }
        popTextUI.Text = text;
        popTextUI.gameObject.SetActive(true);

        if (popRoutine != null)
        {
            StopCoroutine(popRoutine);
            popRoutine = null;
        }
        if (isActiveAndEnabled)
        {
            popRoutine = StartCoroutine(HidePopTextCO());
        }
    }

    private IEnumerator HidePopTextCO()
    {
        yield return new WaitForSecondsRealtime(popTextDuration);
        popTextUI.gameObject.SetActive(false);
        popRoutine = null;
    }
}
