using UnityEngine;

/// <summary>
/// Geometry helpers.
/// </summary>
public static class MathController
{
    /// <summary>
    /// The squared distance on the x-y plane (z left out).
    /// </summary>
    public static float DistanceSquared2D(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dy = a.y - b.y;
        return dx * dx + dy * dy;
    }
}
