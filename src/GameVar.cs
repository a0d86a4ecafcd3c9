/// <summary>
/// Keys of the live values that in-game texts can insert (GConfig.GetGameVar).
/// </summary>
public enum GameVar
{
    CONTINUOUS_DAYS,
    START_EVENT_STRENGTH,
    PREDICTION_DAYS,
    POND_OUTPUT,
    INITIAL_WOOD,
    INITIAL_FOOD,
    GAME_YEARS,
    BASE_SCIENCE,
    FULL_SHACK,
    TARGET_PIP_NAME,
    TARGET_PIP_JOB,
    PIP1,
    PIP2
}
