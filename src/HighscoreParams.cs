/// <summary>
/// The weights of the score parts (GConfig.ScoreParams): points per unit of each ScoreType.
/// </summary>
[System.Serializable]
public class HighscoreParams
{
    public float ScorePerDay = 1f;
    public float ScorePerResourceProduced = 0.1f;
    public float ScorePerCurrentPips = 5f;
    public float ScorePerCurrentBuilding = 5f;
    public float ScorePerPreventedEvent = 10f;
    public float ScorePerResearchUnlocked = 10f;
    public float ScorePerVanquishedDomain = 50f;
    public float ScorePerGameWon = 500f;
    /// <summary>
    /// Per day the apocalypse was called before it would have been forced.
    /// </summary>
    public float ScoreParApocalypseCalledDays = 5f;
}
