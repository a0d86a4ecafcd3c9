using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Random choices over collections, drawn from CRandom: from the controlled stream when
/// controlled is set (choices that decide the game), from the cosmetic stream otherwise.
/// </summary>
public static class RandomUtilities
{
    /// <summary>
    /// One element at random, or the default value (null) when there is none.
    /// </summary>
    public static T ChooseOne<T>(this IEnumerable<T> items, bool controlled = false)
    {
        if (items == null)
        {
            return default(T);
        }
        IList<T> list = items as IList<T> ?? items.ToList();
        if (list.Count == 0)
        {
            return default(T);
        }
        return list[Index(list.Count, controlled)];
    }

    /// <summary>
    /// One element, each with the chance of its weight over the sum of the weights. Elements with
    /// no weight are never chosen; the default value when no weight is positive.
    /// </summary>
    public static T WeightedSelect<T>(this IList<T> items, IList<float> weights, bool controlled = false)
    {
        int count = Math.Min(items.Count, weights.Count);
        float total = 0f;
        for (int i = 0; i < count; i++)
        {
            total += Math.Max(0f, weights[i]);
        }
        if (total <= 0f)
        {
            return default(T);
        }
        float roll = Roll(controlled) * total;
        int lastPositive = -1;
        for (int i = 0; i < count; i++)
        {
            float w = Math.Max(0f, weights[i]);
            if (w <= 0f)
            {
                continue;
            }
            lastPositive = i;
            if (roll < w)
            {
                return items[i];
            }
            roll -= w;
        }
        return items[lastPositive];
    }

    /// <summary>
    /// Up to n different elements by weight: each pick is a WeightedSelect among those not yet
    /// picked.
    /// </summary>
    public static List<T> WeightedSelectN<T>(IList<T> items, Func<T, float> weight, bool controlled, int n)
    {
        List<T> left = new List<T>(items);
        List<float> weights = left.Select(x => weight(x)).ToList();
        List<T> chosen = new List<T>();
        while (chosen.Count < n && weights.Any(w => w > 0f))
        {
            int index = WeightedSelect(Enumerable.Range(0, left.Count).ToList(), weights, controlled);
            chosen.Add(left[index]);
            left.RemoveAt(index);
            weights.RemoveAt(index);
        }
        return chosen;
    }

    /// <summary>
    /// Up to n different elements, all equally likely (controlled stream).
    /// </summary>
    public static List<T> RouletteSelectNonRepeating<T>(int n, IList<T> items)
    {
        List<T> left = new List<T>(items);
        List<T> chosen = new List<T>();
        while (chosen.Count < n && left.Count > 0)
        {
            int index = Index(left.Count, true);
            chosen.Add(left[index]);
            left.RemoveAt(index);
        }
        return chosen;
    }

    private static float Roll(bool controlled)
    {
        return controlled ? CRandom.I.Float() : CRandom.I.FloatCosmetic();
    }

    private static int Index(int count, bool controlled)
    {
        return controlled ? CRandom.I.Int(count) : CRandom.I.IntCosmetic(count);
    }
}
