using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Queries over every loaded definition by kind (encyclopedia, statistics, trait references).
/// </summary>
public static class DefinitionsHelper
{
    /// <summary>
    /// Every definition of type T.
    /// </summary>
    public static List<T> GetAllDefinitions<T>() where T : GameElementDefinition
    {
        return DataLoader.LoadAll<T>();
    }

    /// <summary>
    /// The definitions of kind type that are of class T; onlyUnlocked drops the locked ones,
    /// onlyMatchingExpansions the ones of expansions that are not active (events only).
    /// </summary>
    public static IEnumerable<T> GetAllDefinitions<T>(GameDefinitionType type, bool onlyUnlocked, bool onlyMatchingExpansions) where T : GameElementDefinition
    {
        return GetAllGameDefinitions(type, onlyUnlocked, onlyMatchingExpansions).OfType<T>();
    }

    /// <summary>
    /// The definitions of kind type (traits excluded).
    /// </summary>
    public static IEnumerable<GameElementDefinition> GetAllGameDefinitions(GameDefinitionType type, bool onlyUnlocked, bool onlyMatchingExpansions)
    {
        if (type == GameDefinitionType.NONE) yield break;
        foreach (var ged in DataLoader.LoadAll<GameElementDefinition>())
        {
            if (ged is TraitDefinition || ged.DefType != type) continue;
            if (onlyUnlocked && !ged.IsUnlocked()) continue;
            if (onlyMatchingExpansions && !MatchesExpansions(ged)) continue;
            yield return ged;
        }
    }

    public static int GetDefinitionsCount(GameDefinitionType type)
    {
        return GetAllGameDefinitions(type, false, true).Count();
    }

    /// <summary>
    /// The definition of kind type with this ID, or null. Event references point to event tags
    /// (event traits), the way trait parameters store them.
    /// </summary>
    public static GameElementDefinition GetDefinition(GameDefinitionType type, int id)
    {
        if (type == GameDefinitionType.NONE) return null;
        long key = ((long)type << 32) | (uint)id;
        if (byTypeAndId.TryGetValue(key, out GameElementDefinition cached) && cached != null) return cached;
        GameElementDefinition found = FindDefinition(type, id);
        if (found != null) byTypeAndId[key] = found;
        return found;
    }

    private static readonly Dictionary<long, GameElementDefinition> byTypeAndId = new Dictionary<long, GameElementDefinition>();

    private static GameElementDefinition FindDefinition(GameDefinitionType type, int id)
    {
        if (type == GameDefinitionType.EventDefinition)
        {
            EventTrait et = DataLoader.LoadAll<EventTrait>().Find(x => x.ID == id);
            if (et != null) return et;
        }
        if (type == GameDefinitionType.LabelDefinition)
        {
            return DataLoader.LoadAll<LabelDefinition>().Find(x => x.ID == id);
        }
        foreach (var ged in GetAllGameDefinitions(type, false, false))
        {
            if (ged.ID == id) return ged;
        }
        return null;
    }

    private static bool MatchesExpansions(GameElementDefinition ged)
    {
        if (ged is ResourceType rt) return rt.MatchesExpansions;
        if (ged is EventDefinition ed) return ed.MatchesExpansions;
        return true;
    }
}
