using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reusable copies of one template component (usually a hidden child of a list). Take hands out a
/// free copy, making a new one beside the template when none is free; Free and FreeAll hide them
/// again for reuse.
/// </summary>
public class PooledList<T> where T : Component
{
    private readonly T prefab;
    private readonly List<T> free = new List<T>();
    private readonly List<T> taken = new List<T>();

    public PooledList(T prefab)
    {
        this.prefab = prefab;
    }

    /// <summary>
    /// A copy not in use; the caller shows it.
    /// </summary>
    public T Take()
    {
        T item;
        if (free.Count > 0)
        {
            item = free[free.Count - 1];
            free.RemoveAt(free.Count - 1);
        }
        else
        {
            item = Object.Instantiate(prefab, prefab.transform.parent);
        }
        taken.Add(item);
        return item;
    }

    public void Free(T item)
    {
        if (!taken.Remove(item))
        {
            return;
        }
        item.gameObject.SetActive(false);
        free.Add(item);
    }

    public void FreeAll()
    {
        for (int i = taken.Count - 1; i >= 0; i--)
        {
            Free(taken[i]);
        }
    }
}
