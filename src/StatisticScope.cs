/// <summary>
/// Which count of a statistic is meant. The computed statistics (C_ types) read the live state
/// and are the same in both scopes.
/// </summary>
public enum StatisticScope
{
    /// <summary>
    /// Counted since the story in play was started or continued in this run; not saved.
    /// </summary>
    Current,
    /// <summary>
    /// Counted over the whole story in play, from its first day: kept in the stats save under
    /// StatisticsHandler.GetKey and loaded with the game (SaveGameData.Load).
    /// </summary>
    Game,
}
