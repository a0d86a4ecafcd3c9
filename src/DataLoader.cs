using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Loads the game's definitions. Each definition is one JSON file under
/// Resources/Data (Data/Buildings/BasicDwell1.json...): "$script" names its class, the file name is
/// its name, the other keys are its serialized fields, and a field holding another definition (or
/// a prefab, sprite...) names it by its Resources path ("Data/Resources/Wood"), so configs can name
/// definitions the same way and get the same objects.
/// Everything under Data is read once, on first use; events in Data/FixedEvents are the fixed ones.
/// </summary>
public static class DataLoader
{
    public const string DATA_FOLDER = "Data";
    public const string FIXED_EVENTS_FOLDER = "Data/FixedEvents";

    private static List<ScriptableObject> allObjects;
    private static Dictionary<string, List<ScriptableObject>> byName;
    private static HashSet<ScriptableObject> fixedEvents;

    #region Loading

    public static void EnsureLoaded()
    {
        if (allObjects != null) return;

        allObjects = new List<ScriptableObject>(Resources.LoadAll<ScriptableObject>(DATA_FOLDER));
        byName = new Dictionary<string, List<ScriptableObject>>(StringComparer.OrdinalIgnoreCase);
        fixedEvents = new HashSet<ScriptableObject>(Resources.LoadAll<ScriptableObject>(FIXED_EVENTS_FOLDER));

        foreach (var so in allObjects)
        {
            if (!byName.TryGetValue(so.name, out List<ScriptableObject> list))
            {
                list = new List<ScriptableObject>();
                byName[so.name] = list;
            }
            list.Add(so);
            FillAbsentFields(so, 0);
        }

        // Definitions whose own traits set their properties (special states, villager parts).
        foreach (var so in allObjects)
        {
            if (so is CreatureSpecialStateDefinition || so is BuildingSpecialStateDefinition || so is SubPipDefinition)
            {
                ((GameElementDefinition)so).ApplyOwnTraits();
            }
        }
    }

    /// <summary>
    /// Gives each serialized array, list or plain serializable object that the JSON left out an
    /// empty one, so none is null.
    /// </summary>
    private static void FillAbsentFields(object target, int depth)
    {
        if (target == null || depth > 6) return;
        foreach (var field in SerializedFields(target.GetType()))
        {
            Type ft = field.FieldType;
            object value = field.GetValue(target);
            if (value == null)
            {
                if (ft.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (IsPlainSerializable(ft) && ft.GetConstructor(Type.EmptyTypes) != null && !ft.IsAssignableFrom(target.GetType()))
                {
                    object created = Activator.CreateInstance(ft);
                    field.SetValue(target, created);
                    FillAbsentFields(created, depth + 1);
                }
            }
            else if (IsPlainSerializable(ft))
            {
                FillAbsentFields(value, depth + 1);
            }
        }
    }

    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (Type t = type; t != null && t != typeof(object) && t != typeof(ScriptableObject) && t != typeof(UnityEngine.Object); t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                yield return f;
            }
        }
    }

    private static bool IsPlainSerializable(Type t)
    {
        return t.IsClass && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
               && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition
               && t.Assembly == typeof(DataLoader).Assembly;
    }

    #endregion

    #region Queries

    /// <summary>
    /// Every loaded definition of type T (subclasses included), in file order.
    /// </summary>
    public static List<T> LoadAll<T>() where T : ScriptableObject
    {
        EnsureLoaded();
        List<T> result = new List<T>();
        for (int i = 0; i < allObjects.Count; i++)
        {
            T t = allObjects[i] as T;
            if (t != null) result.Add(t);
        }
        return result;
    }

    /// <summary>
    /// The definition of type T with this name (case-insensitive), or null.
    /// </summary>
    public static T Find<T>(string defName) where T : ScriptableObject
    {
        return (T)Find(typeof(T), defName);
    }

    public static ScriptableObject Find(Type type, string defName)
    {
        EnsureLoaded();
        if (defName == null) return null;
        if (byName.TryGetValue(defName, out List<ScriptableObject> list))
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (type.IsInstanceOfType(list[i])) return list[i];
            }
        }
        return null;
    }

    public static bool IsFixedEvent(ScriptableObject so)
    {
        EnsureLoaded();
        return fixedEvents.Contains(so);
    }

    #endregion

    #region The loads the game asks for

    private static List<EventDefinition> EventDefinitions(bool fixedOnes, bool allExpansions)
    {
        List<EventDefinition> list = new List<EventDefinition>();
        foreach (var e in LoadAll<EventDefinition>())
        {
            if (IsFixedEvent(e) != fixedOnes) continue;
            if (!allExpansions && !e.MatchesExpansions) continue;
            list.Add(e);
        }
        return list;
    }

    /// <summary>
    /// The random events; allExpansions keeps the ones of expansions that are not active too.
    /// </summary>
    public static List<EventDefinition> LoadAllEventDefinitions(bool allExpansions, bool verbose)
    {
        List<EventDefinition> list = EventDefinitions(false, allExpansions);
        if (verbose) Debug.Log("DataLoader: " + list.Count + " event definitions");
        return list;
    }

    public static IEnumerator LoadAllEventDefinitionsCO(List<EventDefinition> into, bool allExpansions, bool verbose)
    {
        into.Clear();
        into.AddRange(LoadAllEventDefinitions(allExpansions, verbose));
        yield return null;
    }

    /// <summary>
    /// The fixed events (seasons, boss, scripted ones), kept in Data/FixedEvents.
    /// </summary>
    public static List<EventDefinition> LoadAllFixedEventDefinitions(bool allExpansions)
    {
        return EventDefinitions(true, allExpansions);
    }

    public static IEnumerator LoadAllFixedEventDefinitionsCO(List<EventDefinition> into, bool allExpansions, bool verbose)
    {
        into.Clear();
        into.AddRange(LoadAllFixedEventDefinitions(allExpansions));
        if (verbose) Debug.Log("DataLoader: " + into.Count + " fixed event definitions");
        yield return null;
    }

    public static IEnumerator LoadAllEventTraitCO(Pointer<List<EventTrait>> into, bool allExpansions, bool verbose)
    {
        into.Set(LoadAll<EventTrait>());
        yield return null;
    }

    public static IEnumerator LoadAllEventClassesCO(Pointer<List<EventClass>> into, bool allExpansions, bool verbose)
    {
        into.Set(LoadAll<EventClass>());
        yield return null;
    }

    public static IEnumerator LoadAllResourceTraitsCO(Pointer<List<ResourceTrait>> into)
    {
        into.Set(LoadAll<ResourceTrait>());
        yield return null;
    }

    public static IEnumerator LoadAllResourceDefinitionsCO(Pointer<List<ResourceType>> into)
    {
        into.Set(LoadAll<ResourceType>());
        yield return null;
    }

    public static List<ExpansionDefinition> LoadAllExpansionDefinitions(bool verbose)
    {
        List<ExpansionDefinition> list = LoadAll<ExpansionDefinition>();
        if (verbose) Debug.Log("DataLoader: " + list.Count + " expansions");
        return list;
    }

    public static List<CreatureSpecialStateDefinition> LoadAllCSSDefinitions() => LoadAll<CreatureSpecialStateDefinition>();

    public static List<BuildingSpecialStateDefinition> LoadAllBSSDefinitions() => LoadAll<BuildingSpecialStateDefinition>();

    public static List<ElderDefinition> LoadAllElderDefinitions() => LoadAll<ElderDefinition>();

    public static List<TraitDefinition> LoadAllTraitDefinitions() => LoadAll<TraitDefinition>();

    public static List<ScaleDefinition> LoadAllScaleDefinitions() => LoadAll<ScaleDefinition>();

    #endregion
}
