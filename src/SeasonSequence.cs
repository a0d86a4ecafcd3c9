using System;
using UnityEngine;

/// <summary>
/// The calendar of a game: its seasons in order, the last one being the apocalypse. The game
/// starts inside the first period (GConfig.FirstSeasonDayOffset days after its start), so a
/// period's first absolute day is the sum of the turns before it minus that offset.
/// </summary>
[Serializable]
public class SeasonSequence
{
    public SeasonPeriod[] Periods = new SeasonPeriod[0];

    /// <summary>
    /// How many days of the first period passed before the game's first day.
    /// </summary>
    public int StartOffset
    {
        get
        {
            if (Periods.Length < 2) return 0;
            if (GConfig.I != null && MonoSingleton<YearController>.I != null && MonoSingleton<YearController>.I.SeasonSequence == this)
                return GConfig.I.FirstSeasonDayOffset;
            return Mathf.FloorToInt(Periods[1].ActualTurns * 0.5f);
        }
    }

    /// <summary>
    /// The absolute day a period starts on.
    /// </summary>
    public int StartDayOf(int index)
    {
        int day = -StartOffset;
        for (int i = 0; i < index && i < Periods.Length; i++)
        {
            day += Periods[i].ActualTurns;
        }
        return day;
    }

    public int IndexAt(int day)
    {
        int start = -StartOffset;
        int last = -1;
        for (int i = 0; i < Periods.Length; i++)
        {
            if (Periods[i].Disabled) continue;
            last = i;
            int end = start + Periods[i].ActualTurns;
            if (day < end) return i;
            start = end;
        }
        return last;
    }

    /// <summary>
    /// The period a day falls in (the first before the calendar, the last after it).
    /// </summary>
    public SeasonPeriod PeriodAt(int day)
    {
        int index = IndexAt(day);
        return index >= 0 ? Periods[index] : null;
    }

    public int IndexOfSeason(Season season)
    {
        for (int i = 0; i < Periods.Length; i++)
        {
            if (!Periods[i].Disabled && Periods[i].Season == season) return i;
        }
        return -1;
    }

    public int TotalYears()
    {
        int years = 0;
        for (int i = 0; i < Periods.Length; i++)
        {
            if (Periods[i].Season != Season.APOCALYPSE)
                years = Mathf.Max(years, Periods[i].Year + 1);
        }
        return years;
    }

    /// <summary>
    /// Turns from the game's first day to the end of the calendar; unclamped counts the whole
    /// calendar, the days before the game's start included.
    /// </summary>
    public int TotalTurns(bool unclamped)
    {
        int total = 0;
        for (int i = 0; i < Periods.Length; i++)
        {
            total += Periods[i].ActualTurns;
        }
        return unclamped ? total : total - StartOffset;
    }
}
