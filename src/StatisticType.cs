/// <summary>
/// The statistics the game follows. C_ types are computed from the live game state each time
/// (StatisticInstance.StaticGetValue); N_ types are counters raised by the game's code through
/// StatisticsHandler.Increment and Decrement.
/// </summary>
public enum StatisticType
{
    // Computed
    C_BUILDINGS_CURRENT,
    C_CREATURES_CURRENT,
    C_RESOURCES_CURRENT,
    C_PIPS_CURRENT,
    C_PIP_SS_CURRENT,
    C_BUILDING_SS_CURRENT,
    C_TERRAINS_CURRENT,
    C_TERRAINS_FREE,
    C_SCALE,
    C_DEFENSE,
    C_EVENT_MAGNITUDE,
    C_DAY_REACHED,
    C_YEAR_REACHED,
    C_PEDIA_ENCOUNTERED,
    C_PEDIA_ENCOUNTERED_EVENT_BY_TAG,
    C_PEDIA_READ,
    C_RESEARCH_TREE_UNLOCKS,

    // Counted
    N_BUILDINGS_BUILT,
    N_BUILDINGS_RUINED,
    N_BUILDINGS_RESEARCHED,
    N_BUILDING_SS_ADDED,
    N_EVENTS_ARRIVED,
    N_EVENTS_ARRIVED_BY_TAG,
    N_EVENTS_PREDICTED,
    N_EVENTS_PREVENTED,
    N_APOCALYPSE_REACHED,
    N_RESOURCES_PRODUCED,
    N_RESOURCES_SPENT,
    N_MINUTES_PLAYED,
    N_SCREENSHOTS,
    N_TEST,
}
