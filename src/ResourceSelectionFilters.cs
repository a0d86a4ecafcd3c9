/*
 * Selects resource types for an event by a type list and a trait list, or by one of two random
 * modes, and checks stock against a required amount. MatchesFilters combines FilterByTrait and
 * FilterByType, each of which returns true to reject. ApplyFilters applies MatchesFilters to a
 * list unless a random mode is on. The random-type mode picks one type once and caches it in
 * selectedRandomResType, and GetPrettyName caches its text in a shared reference, so later calls
 * reuse both.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;

[Serializable]
public class ResourceSelectionFilters
{
    [Header("Filters")]
    public ResourceType[] onlyOfTypes;
    public ResourceTrait[] onlyWithTraits;
    public bool useRandomResources;
    public bool useRandomResType;
    /// <summary>
    /// Chosen by ApplyFilters in random-type mode; once set, FilterByType matches only this type
    /// and GetPrettyName names it.
    /// </summary>
    ResourceType selectedRandomResType;
    
    // pretty name
    // currently only on demand
    public static List<Ref<string>> locsToClear = new List<Ref<string>>();

    [NonSerialized]
    Ref<string> _prettyNameRef;

    public void ClearLocalization()
    {
    }
    public string GetPrettyName(bool usePlural = false)
    {
        // The name is built once; later calls return the cached text even if usePlural differs.
        if (_prettyNameRef.isNull)
        {
            string str;

            if (selectedRandomResType != null)
            {
                str = selectedRandomResType.GetPrettyName(false);
            }
            else if (useRandomResType)
            {
                // The random-type text uses only the first trait, so this mode expects
                // onlyWithTraits to be non-empty.
                str = LocalizationEngine.GetText("resource_random", onlyWithTraits[0].GetPrettyName(false));
            }
            else if (useRandomResources)
            {
                str = LocalizationEngine.GetText("resource_any");
            }
            else if (onlyOfTypes.HasElements())
            {
                str = onlyOfTypes.Select(x => x.GetPrettyNameRes(usePlural)).ToJoinedString();
            }
            else if (onlyWithTraits.HasElements())
            {
                str = onlyWithTraits.Select(x => x.GetPrettyName(false)).ToJoinedString();
            }
            else
            {
                str = "TODO";
            }
            _prettyNameRef.Set(str);
            locsToClear.Add(_prettyNameRef);
        }
        return _prettyNameRef.reference;
    }

    public Sprite Icon
    {
        get
        {
            if (useRandomResType)
            {
                return SpritesHandler.Instance.GetGeneralIcon("chance");
            }
            if (useRandomResources)
            {
                return SpritesHandler.Instance.GetGeneralIcon("chance");
            }
            if (onlyOfTypes.HasElements())
            {
                return onlyOfTypes[0].SpecificIcon;
            }
            if (onlyWithTraits.HasElements())
            {
                return onlyWithTraits[0].SpecificIcon;
            }
            return null;
        }

    }

    public List<ResourceType> GetFiltered()
    {
        return ApplyFilters(Game.I.resourcesHandler.GetAllResourceTypes());
    }
    public List<ResourceType> ApplyFilters(List<ResourceType> list)
    {
        List<ResourceType> finalList = new List<ResourceType>();

        // allow for a random search
        if (useRandomResType)
        {
            if (selectedRandomResType == null)
            {
                var possible = Game.I.resourcesHandler.GetAllResourceTypes()
                    .Where(rt => MatchesFilters(rt) && Game.I.resourcesHandler.GetCurrentResourceValueForType(rt) > 0);
                selectedRandomResType = possible.ChooseOne(true);
            }
            if (selectedRandomResType != null)
            {
                finalList.Add(selectedRandomResType);
            }
            return finalList;
        }

        for (int i = 0; i < list.Count; i++)
        {
            var resType = list[i];
            // useRandomResources keeps every entry in list without checking the filters.
            if (useRandomResources
                || MatchesFilters(resType))
            {
                finalList.Add(resType);
            }
        }
        return finalList;
    }
    private bool FilterByTrait(ResourceType r)
    {
        // No traits listed means no trait restriction; otherwise one shared trait is enough.
        if (!onlyWithTraits.HasElements())
        {
            return false;
        }
        bool elementFound = false;
        foreach (var trait in onlyWithTraits)
        {
            if (r.HasTrait(trait))
            {
                elementFound = true;
                break;
            }
        }

        return !elementFound;
    }
    private bool FilterByType(ResourceType r)
    {
        // After a random pick only that type matches, overriding onlyOfTypes.
        if (useRandomResType && selectedRandomResType != null)
        {
            return r != selectedRandomResType;
        }

        if (!onlyOfTypes.HasElements())
        {
            return false;
        }
        bool elementFound = false;
        foreach (var type in onlyOfTypes)
        {
            // compare one type only
            if (type == r)
            {
                elementFound = true;
                break;
            }
        }
        return !elementFound;
    }

    public bool CheckEnough(out string errorStr, int value)
    {
        errorStr = "";
        // Random resources compare the next-turn total of all resources against value.
        if (useRandomResources)
        {
            bool hasEnough = Game.I.resourcesHandler.NextTurnTotalResources >= value;
            if (!hasEnough)
            {
                errorStr = $"Not enough total resources (requiring {value})";
            }
            return hasEnough;
        }

        if (useRandomResType)
        {
            // Random type needs one single matching type holding at least value; amounts are not
            // summed.
            bool hasEnough = Game.I.resourcesHandler.resourceContainers.Any(containerPair =>
                    MatchesFilters(containerPair.Value.ResourceType) &&
                    Game.I.resourcesHandler.GetCurrentResourceValueForType(containerPair.Value.ResourceType) >= value
            );
            if (!hasEnough)
            {
                errorStr = $"Not enough of any resource (requiring {value})";
            }
            return hasEnough;
        }

        // Otherwise the matching types' current amounts are summed: with two matching types at 3
        // and 4, a value of 6 passes here but would fail the random-type check.
        bool hasEnough2 = ApplyFilters(Game.I.resourcesHandler.GetAllResourceTypes())
            .Sum(rt => Game.I.resourcesHandler.GetCurrentResourceValueForType(rt)) >= value;
        if (!hasEnough2)
        {
            errorStr = $"Not enough resource {value})";
        }
        return hasEnough2;
    }
    public bool MatchesFilters(ResourceType resType)
    {
        if (FilterByTrait(resType))
        {
            return false;
        }
        if (FilterByType(resType))
        {
            return false;
        }
        return true;
    }

    public List<ResourceType> GetFromAll()
    {
        List<ResourceType> allResTypes = Game.I.resourcesHandler.GetAllResourceTypes();
        return ApplyFilters(allResTypes);
    }
}
