using System;

/// <summary>
/// A set of seasons a trait applies in (refilling, season affinity); matched against the season of
/// the current day.
/// </summary>
[Serializable]
public class SeasonSelector
{
    public Season[] seasons = new Season[0];

    /// <summary>
    /// The seasons joined with '_', lower case (the key of the season text), e.g. "spring_summer".
    /// </summary>
    public string SeasonString
    {
        get
        {
            string[] names = new string[seasons.Length];
            for (int i = 0; i < seasons.Length; i++)
            {
                names[i] = seasons[i].ToString().ToLower();
            }
            return string.Join("_", names);
        }
    }

    public bool MatchesCondition()
    {
        return Matches(YearController.SeasonFromAbsDay(Game.CurrentDay));
    }

    public bool Matches(Season season)
    {
        return Array.IndexOf(seasons, season) >= 0;
    }
}
