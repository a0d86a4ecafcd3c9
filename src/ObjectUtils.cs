using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Null checks that see destroyed Unity objects as null, and the object and component helpers
/// (components, activation, cloning, delayed calls).
/// </summary>
public static class ObjectUtils
{
    /// <summary>
    /// True for null and for a destroyed Unity object.
    /// </summary>
    public static bool IsNull(this object o)
    {
        Object unityObject = o as Object;
        if (unityObject is not null)
        {
            return unityObject == null;
        }
        return o == null;
    }

    public static bool NotNull(this object o)
    {
        return !IsNull(o);
    }

    public static bool IsNotNull(this object o)
    {
        return !IsNull(o);
    }

    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if ((Object)component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public static T GetOrAddComponent<T>(this Component c) where T : Component
    {
        return c.gameObject.GetOrAddComponent<T>();
    }

    public static void SetActive(this Component c, bool active)
    {
        c.gameObject.SetActive(active);
    }

    /// <summary>
    /// Sets the active state only when it changes, so an object already in that state gets no
    /// OnEnable/OnDisable.
    /// </summary>
    public static void SetActiveFast(this GameObject go, bool active)
    {
        if (go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    public static GameObject Clone(this GameObject original, Transform parent)
    {
        return Object.Instantiate(original, parent);
    }

    /// <summary>
    /// A copy of the component's object beside the original (same parent); returns the copy's
    /// component.
    /// </summary>
    public static T Clone<T>(this T original) where T : Component
    {
        return Object.Instantiate(original, original.transform.parent);
    }

    public static T Clone<T>(this T original, Transform parent) where T : Component
    {
        return Object.Instantiate(original, parent);
    }

    /// <summary>
    /// Calls the action after the delay (game time), as a coroutine of the behaviour: it does not
    /// run if the behaviour is disabled or destroyed before.
    /// </summary>
    public static Coroutine InvokeM(this MonoBehaviour behaviour, Action action, float delay)
    {
        return behaviour.StartCoroutine(InvokeCO(action, delay));
    }

    private static IEnumerator InvokeCO(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
