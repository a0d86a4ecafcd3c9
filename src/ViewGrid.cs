using UnityEngine;

/// <summary>
/// The pixel grid of the view: 64 pixels to a world unit (a cell is 68 by 50 pixels). Positions
/// are snapped to it so sprites sit on whole pixels.
/// </summary>
public static class ViewGrid
{
    public const float PIXELS_PER_UNIT = 64f;

    public const float PIXEL_SIZE = 1f / PIXELS_PER_UNIT;

    public static float PixelToWorld(float pixels)
    {
        return pixels * PIXEL_SIZE;
    }

    public static Vector2 PixelToWorld(Vector2 pixels)
    {
        return pixels * PIXEL_SIZE;
    }

    /// <summary>
    /// The nearest whole number of pixels.
    /// </summary>
    public static int WorldToPixel(float world)
    {
        return Mathf.RoundToInt(world * PIXELS_PER_UNIT);
    }

    /// <summary>
    /// Snaps x and y to the nearest whole pixel (or to the middle of the pixel with halfPixel);
    /// z, the depth, is kept.
    /// </summary>
    public static Vector3 Align(Vector3 p, bool halfPixel)
    {
        float offset = halfPixel ? 0.5f : 0f;
        p.x = (Mathf.Floor(p.x * PIXELS_PER_UNIT + 0.5f - offset) + offset) * PIXEL_SIZE;
        p.y = (Mathf.Floor(p.y * PIXELS_PER_UNIT + 0.5f - offset) + offset) * PIXEL_SIZE;
        return p;
    }
}
