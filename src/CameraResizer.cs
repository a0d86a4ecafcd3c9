using UnityEngine;

/// <summary>
/// Sizes the main camera's view for the screen: the orthographic size, snapped (when the options
/// ask for pixel-perfect) so each art pixel covers a whole number of screen pixels; and the
/// screen's resolution and full-screen mode chosen in the options.
/// </summary>
public class CameraResizer : MonoBehaviour
{
    public static bool VERBOSE_RESOLUTION = false;

    [Tooltip("Orthographic size before the camera takes any size")]
    public float defaultOrthoSize = 3f;

    private float requestedOrthoSize;

    private Camera Camera
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            if (cam == null && Game.I != null)
            {
                cam = Game.I.MainCamera;
            }
            return cam;
        }
    }

    public float GetOrthoSize()
    {
        Camera cam = Camera;
        return cam != null ? cam.orthographicSize : defaultOrthoSize;
    }

    /// <summary>
    /// The camera takes the size; with snap it is set to the nearest pixel-perfect size (when the
    /// options want pixel-perfect), as at the end of a zoom.
    /// </summary>
    public void SetOrthoSize(float size, bool snap)
    {
        requestedOrthoSize = size;
        Camera cam = Camera;
        if (cam == null)
        {
            return;
        }
        cam.orthographicSize = snap ? PixelPerfectSize(size) : size;
    }

    /// <summary>
    /// Applies the size again after the screen or the options changed.
    /// </summary>
    public void RefreshOrthoSize()
    {
        float size = requestedOrthoSize > 0f ? requestedOrthoSize : GetOrthoSize();
        if (size <= 0f)
        {
            size = defaultOrthoSize;
        }
        SetOrthoSize(size, true);
    }

    private static float PixelPerfectSize(float size)
    {
        if (OConfig.Instance == null || !OConfig.Instance.pixelPerfect || size <= 0f || Screen.height <= 0)
        {
            return size;
        }
        // Screen pixels per art pixel at this size, rounded to a whole number (at least 1).
        float ratio = Screen.height / (2f * size * ViewGrid.PIXELS_PER_UNIT);
        int whole = Mathf.Max(1, Mathf.RoundToInt(ratio));
        return Screen.height / (2f * ViewGrid.PIXELS_PER_UNIT * whole);
    }

    public void ApplyResolution(int width, int height, FullScreenMode mode, int refreshRate)
    {
        if (VERBOSE_RESOLUTION)
        {
            Debug.Log($"[Resolution] Applying {width}x{height} {mode} {refreshRate}Hz");
        }
        Screen.SetResolution(width, height, mode, refreshRate);
    }

    public void SetFullscreenMode(FullScreenMode mode)
    {
        Screen.fullScreenMode = mode;
    }
}
