using System;

/// <summary>
/// One season of the game's calendar: which season of which year, how many turns it lasts, and
/// whether it is a hot one. A disabled period is skipped.
/// </summary>
[Serializable]
public class SeasonPeriod
{
    public Season Season;
    public int Year;
    public int turns = 45;
    public bool Disabled;

    public int ActualTurns => Disabled ? 0 : turns;

    public bool IsHot => Season == Season.SPRING || Season == Season.SUMMER;

    public override string ToString()
    {
        return Season + " Y" + Year + " (" + ActualTurns + ")";
    }
}
