using System;
using UnityEngine;

/// <summary>
/// Extensions on transforms (one coordinate at a time) and on delegates.
/// </summary>
public static class TExtensions
{
    public static void SetX(this Transform t, float x)
    {
        Vector3 p = t.position;
        p.x = x;
        t.position = p;
    }

    public static void SetZ(this Transform t, float z)
    {
        Vector3 p = t.position;
        p.z = z;
        t.position = p;
    }

    /// <summary>
    /// Invokes the action if anything is subscribed.
    /// </summary>
    public static void Trigger(this Action action)
    {
        action?.Invoke();
    }

    public static void Trigger<T>(this Action<T> action, T value)
    {
        action?.Invoke(value);
    }
}
