using System;
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Definition of a resource: goods, food, scale gems, and the creatures, machines and traits that
/// buildings take or give as resources. The flags tell which kind it is.
/// </summary>
public class ResourceType : GameElementDefinition
{
    /// <summary>
    /// Per-game data of a resource type, saved with the resources: the types it is linked to
    /// (juxtaposed), by ID, 0 meaning no link.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int[] juxtaposingAsRes = new int[1];
    }

    [Header("Resource")]
    public Sprite sprite;
    public ResourceTrait[] traits;

    public bool isScale;
    public bool isCreature;
    public bool isWildCreature;
    public bool isMachine;
    public bool isTerrainTrait;
    public bool isElderTrait;
    public bool isTraitOrClass;
    public bool isInformational;
    public bool isDepletionReserve;
    public bool countsAsPoolResource = true;

    /// <summary>The creature this resource stands for (creature and machine resources).</summary>
    public CreatureDefinition creatureDef;
    /// <summary>The trait this resource stands for (terrain-trait and elder-trait resources).</summary>
    public TraitDefinition traitDef;
    /// <summary>For scale gems: the scale, and whether the gem lowers it.</summary>
    public ScaleDefinition scale;
    public bool lowersScale;
    /// <summary>Expansion the resource belongs to.</summary>
    public GameExpansion expansion = GameExpansion.BASE;

    [NonSerialized]
    public bool DisabledAsFood_Pips;
    [NonSerialized]
    public bool DisabledAsFood_Creatures;

    private static readonly Dictionary<ResourceType, List<ResourceType>> expansionCache = new Dictionary<ResourceType, List<ResourceType>>();

    public override GameDefinitionType DefType => GameDefinitionType.ResourceType;
    public override Sprite SpecificIcon => sprite != null ? sprite : icon;
    protected override TraitDefinition[] DefaultTraits => traits;

    public bool IsScale => isScale;
    public bool IsCreature => isCreature || isWildCreature || isMachine;
    public bool IsWildCreature => isWildCreature;
    public bool IsPip => creatureDef != null && creatureDef.isPip;
    public bool IsMachine => isMachine;
    public bool IsTerrainTrait => isTerrainTrait;
    public bool IsElderTrait => isElderTrait;
    public bool IsTraitOrClass => isTraitOrClass;
    public bool IsInformational => isInformational;
    public bool IsDepletionReserve => isDepletionReserve;
    public bool CountsAsPoolResource => countsAsPoolResource && !isScale && !IsCreature && !isInformational && !isTraitOrClass;
    public TraitDefinition TraitDef => traitDef;

    /// <summary>
    /// A resource of an expansion that is not active does not count.
    /// </summary>
    public bool MatchesExpansions => ExpansionChecker.HasExpansion(expansion);

    public CreatureDefinition GetRelatedCreatureDefinition()
    {
        return creatureDef;
    }

    public bool MatchesScale(ScaleDefinition scaleDef, bool forLowering)
    {
        return isScale && scale != null && scale == scaleDef && lowersScale == forLowering;
    }

    /// <summary>
    /// The type this one is linked to for the current game, or itself.
    /// </summary>
    public ResourceType Juxtaposing()
    {
        if (Game.I.resourcesHandler.HasJuxtaposing(this, out ResourceType juxtType) && juxtType != null)
        {
            return juxtType;
        }
        return this;
    }

    public string GetPrettyNameRes(bool usePlural)
    {
        string key = string.IsNullOrEmpty(prettyNameKey) ? name.ToLower() : prettyNameKey;
        if (usePlural && LocalizationEngine.HasKey(key + "_pl"))
        {
            return LocalizationEngine.GetText(key + "_pl");
        }
        return GetPrettyName();
    }

    /// <summary>
    /// Drops any trait given during the game, so the type has only the traits of its data again.
    /// </summary>
    public void ClearToDefaultTraits()
    {
        RefreshAllTraits();
    }

    /// <summary>
    /// A trait or class resource stands for every resource type that carries its trait. The list
    /// is built once per type and kept.
    /// </summary>
    public static List<ResourceType> ExpandTypeIntoCache(ResourceType type)
    {
        if (expansionCache.TryGetValue(type, out List<ResourceType> list))
        {
            return list;
        }
        list = new List<ResourceType>();
        if (type.IsTraitOrClass && type.traitDef != null)
        {
            List<ResourceType> all = Game.I.resourcesHandler.GetAllResourceTypes();
            for (int i = 0; i < all.Count; i++)
            {
                if (all[i] != type && all[i].HasTrait(type.traitDef))
                {
                    list.Add(all[i]);
                }
            }
        }
        else
        {
            list.Add(type);
        }
        expansionCache[type] = list;
        return list;
    }
}
