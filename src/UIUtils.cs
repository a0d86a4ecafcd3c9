using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The cameras of the screen and world, the cursor, and helpers on UI texts.
/// </summary>
public static class UIUtils
{
    /// <summary>
    /// The camera that shows the UI: the one named "UICamera", or the main camera when there is
    /// no separate one.
    /// </summary>
    public static Camera uiCamera
    {
        get
        {
            foreach (var camera in Object.FindObjectsOfType<Camera>())
            {
                if (camera.name == "UICamera")
                {
                    return camera;
                }
            }
            return worldCamera;
        }
    }

    /// <summary>
    /// The camera that shows the world: the main camera, or the first camera found.
    /// </summary>
    public static Camera worldCamera
    {
        get
        {
            Camera main = Camera.main;
            return main != null ? main : Object.FindObjectOfType<Camera>();
        }
    }

    public static Vector3 CursorScreenPos
    {
        get { return Input.mousePosition; }
    }

    /// <summary>
    /// True while the pointer is over a UI object.
    /// </summary>
    public static bool IsOnGUI()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// Puts the text in the text widget as it is (not shrunk to fit).
    /// </summary>
    public static void FitText(TextUI textUI, string text)
    {
        textUI.Text = text;
    }
}
