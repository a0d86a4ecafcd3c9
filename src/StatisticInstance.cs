/*
 * Represents one statistic, identified by scope, type and parameter, and gives its value in one of
 * two ways. A save-loaded instance holds an int that callers set, which LoadValue and SaveValue
 * move to and from the stats save under the instance's key. Any other instance recomputes on each
 * GetValue through StaticGetValue, which counts or sums live game objects. GetMaxValue gives an
 * upper bound for the few types that have one, and GetPercent divides by it. The parameter names
 * one entity by its unique id, or TOTAL_PARAMETER for the aggregate over all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StatisticInstance
{
    /// <summary>
    /// Parameter value that makes the counting branches aggregate over all entities instead of
    /// matching one id.
    /// </summary>
    public const string TOTAL_PARAMETER = "total";
    public const string ANY_PARAMETER = "any";

    public StatisticScope scope;
    public StatisticType type;
    public string parameter;
    /// <summary>
    /// Chooses the value source. True means the stored int is the value and is persisted; false
    /// means GetValue computes it live. The constructor defaults it to true.
    /// </summary>
    public bool isSaveLoaded;

    /// <summary>
    /// Used by GetValue only for save-loaded instances or raw reads. It starts at 0 and changes
    /// only through SetValue or LoadValue.
    /// </summary>
    private int value;
    /// <summary>
    /// Holds the key from StatisticsHandler.GetKey once GetKey has fetched it.
    /// </summary>
    private Ref<string> cachedKey;

    public StatisticInstance(
        StatisticScope _scope,
        StatisticType _type,
        string _parameter = "",
        bool _isSaveLoaded=true
    )
    {
        scope = _scope;
        type = _type;
        parameter = _parameter;
        isSaveLoaded = _isSaveLoaded;

        value = 0;
    }

    /// <summary>
    /// Scope, type and parameter joined by underscores, as used in HistoryHelper's log messages.
    /// The key used for saving comes from GetKey instead.
    /// </summary>
    public override string ToString()
    {
        return $"{scope}_{type}_{parameter}";
    }

    /// <summary>
    /// Fetched from StatisticsHandler.GetKey while the cache is empty and returned from the cache
    /// afterwards. The same key names the value in the stats save and the series in HistoryHelper.
    /// </summary>
    public string GetKey()
    {
        if (cachedKey.isNull)
        {
            cachedKey.Set(StatisticsHandler.GetKey(this));
        }

        return cachedKey.reference;
    }

    public void LoadValue()
    {
        if (isSaveLoaded)
            value = Game.I.saveSystemStats.GetInt(GetKey(), value);
    }

    public void SaveValue()
    {
        if (isSaveLoaded)
            Game.I.saveSystemStats.SetInt(GetKey(), value);
    }

    /// <summary>
    /// Uses GetValue(false): a save-loaded instance divides its stored int and others their live
    /// count. The int is promoted to float, so 12 of 48 gives 0.25. A maximum of 0 gives infinity,
    /// or NaN when the value is also 0.
    /// </summary>
    public float GetPercent()
    {
        return GetValue(false) / GetMaxValue(); 
    }

    /// <summary>
    /// Only pedia, research-unlock, event-magnitude and scale types have a bound; every other type
    /// returns 0.
    /// </summary>
    public float GetMaxValue()
    {
        float maxValue = 0;

        switch (type)
        {
            // For both encountered and read counts, the bound is the number of definitions. For
            // the total it is summed over every GameDefinitionType value; otherwise it covers the
            // type named by the parameter.
            case StatisticType.C_PEDIA_ENCOUNTERED:
            case StatisticType.C_PEDIA_READ:
                if (parameter == TOTAL_PARAMETER)
                {
                    int c = 0;

                    foreach (GameDefinitionType e in Enum.GetValues(typeof(GameDefinitionType)))
                    {
                        c += DefinitionsHelper.GetDefinitionsCount(e);
                    }

                    maxValue = c;
                }
                else
                {
                    EnumUtils.TryParse(parameter, out GameDefinitionType definitionType);

                    maxValue = DefinitionsHelper.GetDefinitionsCount(definitionType);
                }
                break;
            // Counts event definitions fetched with the same arguments StaticGetValue uses: all of
            // them for the total, or those carrying the tag parsed from the parameter.
            case StatisticType.C_PEDIA_ENCOUNTERED_EVENT_BY_TAG:

                if (parameter == TOTAL_PARAMETER)
                {
                    maxValue = DefinitionsHelper.GetAllDefinitions<EventDefinition>(GameDefinitionType.EventDefinition, false, false).Count();
                }
                else
                {
                    EnumUtils.TryParse(parameter, out EventTag tag);

                    maxValue = DefinitionsHelper.GetAllDefinitions<EventDefinition>(GameDefinitionType.EventDefinition, false, false).Count(x => x.HasTag(tag));
                }

                break;
            case StatisticType.C_RESEARCH_TREE_UNLOCKS:
                maxValue = Game.I.researchHandler.NTotalDiscoverableBuildings;
                break;
            case StatisticType.C_EVENT_MAGNITUDE:
                maxValue = Config.MAX_SCALE_VALUE;
                break;
            case StatisticType.C_SCALE:
                maxValue = Config.MAX_SCALE_VALUE;
                break;
        }

        return maxValue;
    }

    #region Set & Static Get

    /// <summary>
    /// Affects GetValue only for save-loaded instances or raw reads.
    /// </summary>
    public void SetValue(int _v)
    {
        value = _v;
    }

    /// <summary>
    /// Computes a live value from the current game state, without needing an instance; types the
    /// switch does not handle return 0. Ids are compared case-insensitively for buildings, events,
    /// terrains, creatures and pips, but exactly for resources, scales and special states.
    /// </summary>
    public static int StaticGetValue(StatisticType type, string parameter)
    {
        int value = 0;

        switch (type)
        {
            case StatisticType.C_PEDIA_ENCOUNTERED:
                if (parameter == TOTAL_PARAMETER)
                {
                    int c = 0;

                    foreach (GameDefinitionType e in Enum.GetValues(typeof(GameDefinitionType)))
                    {
                        // An encountered count includes definitions whose IsEncountered is true.
                        // The read count below also excludes those still flagged by
                        // IsToBeExamined.
                        c += DefinitionsHelper.GetAllGameDefinitions(e, false, true).Count(x => x.IsEncountered());
                    }

                    value = c;
                }
                else
                {
                    EnumUtils.TryParse(parameter, out GameDefinitionType definitionType);

                    value = DefinitionsHelper.GetAllGameDefinitions(definitionType, false, true).Count(x => x.IsEncountered());
                }

                break;
            case StatisticType.C_PEDIA_READ:
                if (parameter == TOTAL_PARAMETER)
                {
                    int c = 0;

                    foreach (GameDefinitionType e in Enum.GetValues(typeof(GameDefinitionType)))
                    {
                        c += DefinitionsHelper.GetAllGameDefinitions(e, false, true).Count(x => x.IsEncountered() && !x.IsToBeExamined());
                    }

                    value = c;
                }
                else
                {
                    EnumUtils.TryParse(parameter, out GameDefinitionType definitionType);

                    value = DefinitionsHelper.GetAllGameDefinitions(definitionType, false, true).Count(x => x.IsEncountered() && !x.IsToBeExamined());
                }
                break;
            case StatisticType.C_PEDIA_ENCOUNTERED_EVENT_BY_TAG:
                if (parameter == TOTAL_PARAMETER)
                {
                    value = DefinitionsHelper.GetAllDefinitions<EventDefinition>(GameDefinitionType.EventDefinition, false, false).Count(x => x.IsEncountered());
                }
                else
                {
                    EnumUtils.TryParse(parameter, out EventTag tag);

                    value = DefinitionsHelper.GetAllDefinitions<EventDefinition>(GameDefinitionType.EventDefinition, false, false).Count(x => x.HasTag(tag) && x.IsEncountered());
                }
                break;


            case StatisticType.C_BUILDINGS_CURRENT:
                if (parameter != TOTAL_PARAMETER)
                {
                    value = 0;

                    foreach (Building building in Game.I.buildingsHandler.AllBuildings())
                    {
                        if (string.Equals(building.definition.UNIQUE_ENTITY_ID, parameter, StringComparison.OrdinalIgnoreCase))
                        {
                            value++;
                        }
                    }
                }
                else
                {
                    value = Game.I.buildingsHandler.AllBuildings().Count;
                }
                break;
            case StatisticType.N_EVENTS_ARRIVED:

                
                // Counts entries of GetPastEvents, so an event that arrived twice adds 2.
                if (parameter != TOTAL_PARAMETER)
                {
                    value = 0;

                    foreach(EventDefinition eventDef in Game.I.eventController.GetPastEvents())
                    {
                       
                        if(eventDef != null && string.Equals(eventDef.UNIQUE_ENTITY_ID, parameter, StringComparison.OrdinalIgnoreCase))
                        {
                            value++;
                        }
                    }
                }
                else
                {
                    value = Game.I.eventController.GetPastEvents().Count;
                }
                break;

            case StatisticType.C_TERRAINS_CURRENT:
                if (parameter != TOTAL_PARAMETER)
                {
                    value = 0;

                    foreach (MapTerrain terrain in Game.I.mapController.GetAllInnerTerrains())
                    {
                        if (string.Equals(terrain.Definition.UNIQUE_ENTITY_ID, parameter, StringComparison.OrdinalIgnoreCase))
                        {
                            value++;
                        }
                    }
                }
                else
                {
                    value = Game.I.mapController.GetAllInnerTerrains().Count;
                }
                break;
            case StatisticType.C_CREATURES_CURRENT:
                if (parameter != TOTAL_PARAMETER)
                {
                    value = 0;

                    foreach (Creature creature in Game.I.creaturesHandler.GetAllAliveCreatures())
                    {
                        if (string.Equals(creature.definition.UNIQUE_ENTITY_ID, parameter, StringComparison.OrdinalIgnoreCase))
                        {
                            value++;
                        }
                    }
                }
                else
                {
                    value = Game.I.creaturesHandler.GetAllAliveCreatures().Count;
                }
                break;
            case StatisticType.C_RESOURCES_CURRENT:
                {
                    // Unlike the count cases, this sums amounts: the current value of each
                    // matching resource type, or of every type for the total. Two types holding 30
                    // and 12 give 42.
                    List<ResourceType> matchingTypes = Game.I.resourcesHandler.GetAllResourceTypes();

                    if (parameter != TOTAL_PARAMETER)
                        matchingTypes = new List<ResourceType>(matchingTypes.Where(x => x.UNIQUE_ENTITY_ID == parameter));

                    int val = 0;

                    foreach (ResourceType resourceType in matchingTypes)
                    {
                        val += Game.I.resourcesHandler.GetCurrentResourceValueForType(resourceType);
                    }
                    value = val;
                }

                break;

            case StatisticType.C_PIPS_CURRENT:
                if (parameter != TOTAL_PARAMETER)
                {
                    value = 0;

                    foreach (Pipo pip in Game.I.pipsHandler.GetAllAlivePips_NoAlloc())
                    {
                        if (string.Equals(pip.definition.UNIQUE_ENTITY_ID, parameter, StringComparison.OrdinalIgnoreCase))
                        {
                            value++;
                        }
                    }
                }
                else
                {
                    value = Game.I.pipsHandler.GetAllAlivePips_NoAlloc().Count;
                }
                break;
            case StatisticType.C_SCALE:
            {
                // The parameter is matched exactly against the gameplay scales. When none matches,
                // FirstOrDefault passes null to the scales handler.
                ScaleDefinition scale = Game.I.scalesHandler.GameplayScales.FirstOrDefault(x => x.UNIQUE_ENTITY_ID == parameter);
                value = Game.I.scalesHandler.ThreatWithBoss(scale);
                break;
            }
            case StatisticType.C_DEFENSE:
            {
                ScaleDefinition scale = Game.I.scalesHandler.GameplayScales.FirstOrDefault(x => x.UNIQUE_ENTITY_ID == parameter);
                value = Game.I.scalesHandler.GetTotGemValue(scale);
                break;
            }
            case StatisticType.C_BUILDING_SS_CURRENT:
                // Only buildings with at least one special state count. A specific parameter also
                // requires a state whose definition id equals it exactly.
                IEnumerable<Building> buildings = Game.I.buildingsHandler.AllBuildings().Where(x => x.HasAnySpecialState(Alignment.NONE));

                if (parameter != TOTAL_PARAMETER)
                {
                    buildings = buildings.Where(x => 
                        x.SSComponent.SpecialStates.Any(a => a.bssDef.UNIQUE_ENTITY_ID == parameter)
                    );
                }

                value = buildings.Count();

                break;

            // Walks alive creatures and counts each creature once, however many matching states it
            // has.
            case StatisticType.C_PIP_SS_CURRENT:

                value = 0;

                foreach(Creature creature in Game.I.creaturesHandler.GetAllAliveCreatures())
                {
                    if (!creature.HasAnySpecialState(Alignment.NONE))
                        continue;

                    if(parameter != TOTAL_PARAMETER)
                    {
                        bool isThere = false;

                        foreach(CreatureSpecialStateLogic existing in creature.specialStates)
                        {
                            if(existing.cssDef.UNIQUE_ENTITY_ID == parameter)
                            {
                                isThere = true;
                                break;
                            }
                        }

                        if (!isThere)
                            continue;
                    }

                    value++;
                }

                break;

            case StatisticType.C_RESEARCH_TREE_UNLOCKS:
                value = Game.I.researchHandler.NDiscoveredBuildings;
                break;

            // Ignores the parameter and counts the free inner terrains.
            case StatisticType.C_TERRAINS_FREE:
                value = Game.I.mapController.GetAllInnerTerrains().Count(x=>x.IsFree());
                break;

            case StatisticType.C_YEAR_REACHED:
                value = Game.I.yearController.GetCurrentYear(0);
                break;

            case StatisticType.C_DAY_REACHED:
                value = Game.CurrentDay;
                break;
        }
        return value;
    }

    /// <summary>
    /// getRaw forces the stored int even for a live instance; that int is 0 unless SetValue changed
    /// it.
    /// </summary>
    public int GetValue(bool getRaw=false)
    {
        if ( isSaveLoaded || getRaw)
            return value;
        else
        {
            return StaticGetValue(type, parameter);
        }
    }

    #endregion
}
