using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers on the transform hierarchy.
/// </summary>
public static class TransformUtils
{
    /// <summary>
    /// Puts the child under the parent keeping its local position, rotation and scale.
    /// </summary>
    public static void AssignParent(Transform child, Transform parent)
    {
        child.SetParent(parent, false);
    }

    /// <summary>
    /// The T of each direct child that has one, in sibling order.
    /// </summary>
    public static T[] Children<T>(Transform parent) where T : Component
    {
        List<T> result = new List<T>();
        for (int i = 0; i < parent.childCount; i++)
        {
            T component = parent.GetChild(i).GetComponent<T>();
            if (component != null)
            {
                result.Add(component);
            }
        }
        return result.ToArray();
    }
}
