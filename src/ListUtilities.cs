using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Helpers on lists, arrays, sequences and dictionaries. Null collections count as empty.
/// </summary>
public static class ListUtilities
{
    public static bool HasElements<T>(this ICollection<T> collection)
    {
        return collection != null && collection.Count > 0;
    }

    /// <summary>
    /// Any element, without the allocation of Linq's Any.
    /// </summary>
    public static bool FastAny<T>(this List<T> list)
    {
        return list != null && list.Count > 0;
    }

    public static bool IsEmpty<T>(this ICollection<T> collection)
    {
        return collection == null || collection.Count == 0;
    }

    /// <summary>
    /// The elements that match, as a new list (the original is left as it is).
    /// </summary>
    public static List<T> LWhere<T>(this List<T> list, Func<T, bool> predicate)
    {
        List<T> result = new List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            if (predicate(list[i]))
            {
                result.Add(list[i]);
            }
        }
        return result;
    }

    /// <summary>
    /// Removes the matching elements in place; returns how many were removed.
    /// </summary>
    public static int RemoveWhere<T>(this List<T> list, Func<T, bool> predicate)
    {
        return list.RemoveAll(x => predicate(x));
    }

    /// <summary>
    /// Sorts in place by ascending key; elements with equal keys keep their order.
    /// </summary>
    public static void SortBy<T>(this List<T> list, Func<T, int> key)
    {
        List<T> sorted = list.OrderBy(key).ToList();
        list.Clear();
        list.AddRange(sorted);
    }

    /// <summary>
    /// All the elements that share the lowest value (empty for an empty sequence).
    /// </summary>
    public static List<T> MinByAll<T>(this IEnumerable<T> items, Func<T, float> value)
    {
        List<T> result = new List<T>();
        float min = float.MaxValue;
        foreach (var item in items)
        {
            float v = value(item);
            if (v < min)
            {
                min = v;
                result.Clear();
                result.Add(item);
            }
            else if (v == min)
            {
                result.Add(item);
            }
        }
        return result;
    }

    public static void ForEach<T>(this T[] array, Action<T> action)
    {
        for (int i = 0; i < array.Length; i++)
        {
            action(array[i]);
        }
    }

    /// <summary>
    /// The value of the key, or the default value when the key is absent.
    /// </summary>
    public static V SafeGet<K, V>(this Dictionary<K, V> dictionary, K key)
    {
        V value;
        if (key == null || !dictionary.TryGetValue(key, out value))
        {
            return default(V);
        }
        return value;
    }

    /// <summary>
    /// The elements as text, each between prefix and suffix, joined by the separator.
    /// </summary>
    public static string ToJoinedString<T>(this IEnumerable<T> items, string prefix = "", string suffix = "", string separator = ", ")
    {
        return Join(items, x => x == null ? "null" : x.ToString(), prefix, suffix, separator);
    }

    /// <summary>
    /// As ToJoinedString, with the names the player sees.
    /// </summary>
    public static string ToJoinedStringGame<T>(this IEnumerable<T> items, string prefix = "", string suffix = "", string separator = ", ") where T : GameElementDefinition
    {
        return Join(items, x => x == null ? string.Empty : x.GetPrettyName(), prefix, suffix, separator);
    }

    private static string Join<T>(IEnumerable<T> items, Func<T, string> text, string prefix, string suffix, string separator)
    {
        if (items == null)
        {
            return string.Empty;
        }
        StringBuilder sb = new StringBuilder();
        bool first = true;
        foreach (var item in items)
        {
            if (!first)
            {
                sb.Append(separator);
            }
            first = false;
            sb.Append(prefix).Append(text(item)).Append(suffix);
        }
        return sb.ToString();
    }
}
