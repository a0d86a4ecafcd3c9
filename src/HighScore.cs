/*
 * Serializable record of one game's results, saved through ISaveData and shown on the high score
 * screen. Besides the statistics, it derives the leaderboard it belongs to. GetFilter builds a
 * HighscoreFilter from difficulty, elder key and version, and GetLeaderboardTag turns that filter
 * into the key string, so scores are grouped per difficulty and elder.
 */
using UnityEngine;

[System.Serializable]
public class HighScore: ISaveData
{
    #region fields
    
    public string playerName;
    public int score;

    public int turn;
    public int day;
    public int year;
    public float totalPlayTime;
    public int totPipsCurrent;
    public int totResourcesCollected;
    public int totBuildingsCurrent;
    public int nPreventedEvents;
    public int nResearchUnlocks;
    public int nVanquishedDomains;
    
    public int win;                               // 1 win 0 no win
    public int apocalypseCalledBeforeTurns;

    public DifficultyChoice difficultyChoice;
    public int masteryLevel;
    public int elderKey;
    public Texture2D userIcon;
    /// <summary>
    /// Seconds since the Unix epoch when the score was taken. The high score screen compares this
    /// value to tell the current run apart from listed entries.
    /// </summary>
    public int timestamp;
    public bool doomsdayCalled;

    public int uniqueVersion;
    #endregion
    
    public string GetLeaderboardTag()
    {
        var filter = GetFilter(HighscoreSource.Personal);
        return filter.GetLeaderboardTag();
    }

    /// <summary>
    /// HARD and HARDER are renamed to midhard and hard. Other choices use their lowercased enum
    /// name, so NORMAL gives normal.
    /// </summary>
    public static string DifficultyToLeaderboardTag( DifficultyChoice difficultyChoice)
    {
        if (difficultyChoice == DifficultyChoice.HARD)
        {
            return "midhard";
        }

        if (difficultyChoice == DifficultyChoice.HARDER)
        {
            return "hard";
        }

        return difficultyChoice.ToString().ToLower();
    }

    public override string ToString()
    {
        return $"{playerName} s{score} d{day} y{year} Pips: {totPipsCurrent} Resources: {totResourcesCollected} Buildings: {totBuildingsCurrent} [Leaderboard {GetLeaderboardTag()}]";
    }

    public int GetValue(ScoreType scoreType)
    {
        switch (scoreType)
        {
            case ScoreType.Turn: return turn;
            case ScoreType.PreventedEvent: return nPreventedEvents;
            case ScoreType.ResearchUnlock: return nResearchUnlocks;
            case ScoreType.Win: return win;
            case ScoreType.ApocalypseCalled: return apocalypseCalledBeforeTurns;
            case ScoreType.ResourcesProduced: return totResourcesCollected;
            case ScoreType.CurrentPips: return totPipsCurrent;
            case ScoreType.CurrentBuildings: return totBuildingsCurrent;
            case ScoreType.VanquishedDomains: return nVanquishedDomains;
            default:
                // Score types with no matching field throw rather than returning zero.
                throw new System.ArgumentOutOfRangeException(nameof(scoreType), scoreType, null);
        }
    }

    public HighscoreFilter GetFilter(HighscoreSource source)
    {
        return new HighscoreFilter(source, DifficultyToLeaderboardTag( difficultyChoice),elderKey, uniqueVersion);
    }
}
