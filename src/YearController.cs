using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// The calendar: turns absolute days into seasons, years and days of a season, knows the boss
/// days (the last day of each season) and the day the apocalypse starts, chooses the event of the
/// next season and shows the season's look (the trees of the forests).
/// </summary>
public class YearController : MonoSingleton<YearController>
{
    public const string YEAR_DATA_PATH = "Config/Year";

    [SerializeField] private SeasonSequence seasonSequence;

    /// <summary>
    /// The trees of the season shown now, read by the forests.
    /// </summary>
    public SpritesList currentTreeSprites = new SpritesList();

    /// <summary>
    /// Sprites of each season by kind ("Tree"...): "Tree_WINTER"...
    /// </summary>
    private readonly Dictionary<string, SpritesList> seasonSprites = new Dictionary<string, SpritesList>();

    public SeasonSequence SeasonSequence
    {
        get
        {
            if (seasonSequence == null || seasonSequence.Periods == null || seasonSequence.Periods.Length == 0)
                LoadYearData(VersionChecker.BalanceVersion);
            return seasonSequence;
        }
    }

    /// <summary>
    /// Reads the calendar of a balance version (Config/Year_version when it exists, else Config/Year).
    /// </summary>
    public void LoadYearData(string balanceVersion)
    {
        TextAsset asset = null;
        if (!string.IsNullOrEmpty(balanceVersion))
            asset = Resources.Load<TextAsset>(YEAR_DATA_PATH + "_" + balanceVersion);
        if (asset == null)
            asset = Resources.Load<TextAsset>(YEAR_DATA_PATH);

        seasonSequence = JsonUtility.FromJson<SeasonSequence>(asset.text);
    }

    #region Days, seasons and years

    private static SeasonSequence Sequence => I.SeasonSequence;

    public static int TotalTurns => Sequence.TotalTurns(false);

    public static Season SeasonFromAbsDay(int day)
    {
        SeasonPeriod period = Sequence.PeriodAt(day);
        return period != null ? period.Season : Season.WINTER;
    }

    public static int YearFromAbsDay(int day)
    {
        SeasonPeriod period = Sequence.PeriodAt(day);
        return period != null ? period.Year : 0;
    }

    /// <summary>
    /// Days since the first day of the day's year (its first period); year 0 starts with the game
    /// (day 0), not with the calendar days before it, so a day of year 0 is the game's own day.
    /// </summary>
    public static int DayInYearFromAbsDay(int day)
    {
        int year = YearFromAbsDay(day);
        SeasonPeriod[] periods = Sequence.Periods;
        for (int i = 0; i < periods.Length; i++)
        {
            if (!periods[i].Disabled && periods[i].Year == year)
                return day - Mathf.Max(0, Sequence.StartDayOf(i));
        }
        return day;
    }

    public static float PercentDayInYearFromAbsDay(int day)
    {
        int year = YearFromAbsDay(day);
        int length = 0;
        foreach (var p in Sequence.Periods)
        {
            if (p.Year == year && p.Season != Season.APOCALYPSE) length += p.ActualTurns;
        }
        return length > 0 ? Mathf.Clamp01(DayInYearFromAbsDay(day) / (float)length) : 0f;
    }

    /// <summary>
    /// The day of its season as shown to the player, from 1.
    /// </summary>
    public static int VisualDayInSeasonFromAbsDay(int day)
    {
        int index = Sequence.IndexAt(day);
        return index >= 0 ? day - Sequence.StartDayOf(index) + 1 : day;
    }

    public static int DaysToNextSeasonFromAbsDay(int day)
    {
        int index = Sequence.IndexAt(day);
        if (index < 0) return 0;
        return Mathf.Max(0, Sequence.StartDayOf(index + 1) - day);
    }

    /// <summary>
    /// How far into the game a day is, from 0 (its first day) to 1 (the end of the calendar);
    /// clamped, or else able to leave that range.
    /// </summary>
    public static float PercentDayTotalGameFromAbsDay(int day, bool clamped)
    {
        int total = TotalTurns;
        if (total <= 0) return 0f;
        float percent = day / (float)total;
        return clamped ? Mathf.Clamp01(percent) : percent;
    }

    public static string SeasonName(Season season)
    {
        return LocalizationEngine.GetText("season_" + season.ToString().ToLower());
    }

    public static string SeasonName(int day)
    {
        return SeasonName(SeasonFromAbsDay(day));
    }

    public int GetCurrentYear(int offset)
    {
        return YearFromAbsDay(Game.CurrentDay) + offset;
    }

    public bool IsSeason(Season season)
    {
        return SeasonFromAbsDay(Game.CurrentDay) == season;
    }

    public bool IsHotSeasonAt(int day)
    {
        SeasonPeriod period = SeasonSequence.PeriodAt(day);
        return period != null && period.IsHot;
    }

    #endregion

    #region Boss and apocalypse

    /// <summary>
    /// The last day of each season before the apocalypse is a boss day.
    /// </summary>
    public bool IsBossDay(int day)
    {
        SeasonPeriod[] periods = SeasonSequence.Periods;
        for (int i = 0; i < periods.Length; i++)
        {
            if (periods[i].Disabled || periods[i].Season == Season.APOCALYPSE) continue;
            if (day == SeasonSequence.StartDayOf(i + 1) - 1) return true;
        }
        return false;
    }

    public int DayApocalypseStarts
    {
        get
        {
            int index = SeasonSequence.IndexOfSeason(Season.APOCALYPSE);
            return index >= 0 ? SeasonSequence.StartDayOf(index) : SeasonSequence.TotalTurns(false);
        }
    }

    public int ApocalypseDuration
    {
        get
        {
            int index = SeasonSequence.IndexOfSeason(Season.APOCALYPSE);
            return index >= 0 ? SeasonSequence.Periods[index].ActualTurns : 0;
        }
    }

    #endregion

    #region Season events and graphics

    /// <summary>
    /// The event that opens the next season: the season event named after it ("Season_Spring"...),
    /// or any season event.
    /// </summary>
    public EventDefinition ChooseNextSeasonEvent()
    {
        int index = SeasonSequence.IndexAt(Game.CurrentDay);
        SeasonPeriod next = index + 1 < SeasonSequence.Periods.Length ? SeasonSequence.Periods[index + 1] : SeasonSequence.PeriodAt(Game.CurrentDay);
        return SeasonEvent(next != null ? next.Season.ToString().ToLower() : "");
    }

    /// <summary>
    /// The season event named after a season ("Season_Apocalypse"...), or any season event.
    /// </summary>
    public EventDefinition SeasonEvent(string seasonName)
    {
        EventDefinition fallback = null;
        foreach (var ev in DataLoader.LoadAll<EventDefinition>())
        {
            if (!ev.IsSeason()) continue;
            if (fallback == null) fallback = ev;
            if (ev.name.ToLower().Contains(seasonName)) return ev;
        }
        return fallback;
    }

    /// <summary>
    /// The sprites of a kind for a season, from Resources (Seasons/Tree_WINTER...); an empty
    /// list when there are none.
    /// </summary>
    public SpritesList LoadSeasonSprites(Season season, string kind)
    {
        string key = kind + "_" + season;
        if (!seasonSprites.TryGetValue(key, out SpritesList list))
        {
            TextAsset asset = Resources.Load<TextAsset>("Seasons/" + key);
            list = asset != null ? JsonUtility.FromJson<SpritesList>(asset.text) : null;
            if (list == null) list = new SpritesList();
            seasonSprites[key] = list;
        }
        return list;
    }

    /// <summary>
    /// Shows the season: the forests and season props take its look.
    /// </summary>
    public void ForceSeasonGraphics(Season season, bool instant)
    {
        currentTreeSprites = LoadSeasonSprites(season, "Tree");

        foreach (var forest in FindObjectsOfType<ChangeForest>())
        {
            forest.ForceSeasonSprites(season);
        }
        foreach (var prop in FindObjectsOfType<SeasonProp>())
        {
            if (prop.ssAnimator != null)
                prop.SetAnimationFor(season);
        }
    }

    #endregion
}
