using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tunable value of the game. Get returns the base value with the
/// registered modifiers applied in order; modifiers register themselves when their collection is
/// registered (a difficulty or an elder).
/// </summary>
public abstract class GameParameter<T> : ScriptableObject
{
    [SerializeField]
    private T value;

    private readonly List<Modifier<T>> modifiers = new List<Modifier<T>>();

    public virtual T Value => Get();

    public T Get()
    {
        T result = value;
        for (int i = 0; i < modifiers.Count; i++)
        {
            result = modifiers[i].Apply(result);
        }
        return result;
    }

    public void AddModifier(Modifier<T> modifier)
    {
        if (!modifiers.Contains(modifier))
        {
            modifiers.Add(modifier);
        }
    }

    public void RemoveModifier(Modifier<T> modifier)
    {
        modifiers.Remove(modifier);
    }
}
