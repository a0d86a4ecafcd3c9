using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CalendarRulesTests
{
    // The calendar as EventController reads it: the seasons start where the sum of the periods' turns
    // puts them (from the first season's offset before day 0), the last day of each season before the
    // apocalypse is a boss day and no other is, and the apocalypse runs from its start to the end.
    [Fact]
    public void SeasonsBossDaysAndTheApocalypseFollowThePeriods()
    {
        using GameSession session = GameSession.StartNewGame();
        YearController year = Game.I.yearController;

        List<int> seasonStarts = new List<int>();
        int forecastedDay = -GConfig.I.FirstSeasonDayOffset;
        foreach (SeasonPeriod period in year.SeasonSequence.Periods.Where(p => !p.Disabled))
        {
            seasonStarts.Add(forecastedDay);
            forecastedDay += period.ActualTurns;
        }
        int apocalypse = year.DayApocalypseStarts;
        Assert.Equal(seasonStarts.Last(), apocalypse);
        Assert.Equal(forecastedDay, YearController.TotalTurns);
        Assert.Equal(YearController.TotalTurns, apocalypse + year.ApocalypseDuration);
        Assert.Equal(GConfig.I.TurnApocalypseForcefullyStarts, GConfig.I.TurnNormalGameEnds);

        for (int day = 1; day < YearController.TotalTurns; day++)
        {
            bool starts = seasonStarts.Contains(day);
            Assert.Equal(starts, YearController.SeasonFromAbsDay(day) != YearController.SeasonFromAbsDay(day - 1));
            Assert.Equal(starts, YearController.VisualDayInSeasonFromAbsDay(day) == 1);
            Assert.Equal(seasonStarts.Contains(day + 1), year.IsBossDay(day));
            Assert.Equal(day >= apocalypse, YearController.SeasonFromAbsDay(day) == Season.APOCALYPSE);
            int nextStart = seasonStarts.Concat(new[] { YearController.TotalTurns }).First(d => d > day);
            Assert.Equal(nextStart - day, YearController.DaysToNextSeasonFromAbsDay(day));
        }

        // The years: a game of TargetEndGameYear years, each day of a year counted from its first.
        Assert.Equal(0, YearController.YearFromAbsDay(Game.CurrentDay));
        Assert.Equal(GConfig.I.TargetEndGameYear - 1, YearController.YearFromAbsDay(apocalypse - 1));
        List<int> yearStarts = seasonStarts.Where(d => d > 0 && YearController.YearFromAbsDay(d) != YearController.YearFromAbsDay(d - 1)).ToList();
        Assert.Equal(GConfig.I.TargetEndGameYear - 1, yearStarts.Count);
        foreach (int day in yearStarts)
        {
            Assert.Equal(0, YearController.DayInYearFromAbsDay(day));
            Assert.Equal(0f, YearController.PercentDayInYearFromAbsDay(day));
        }
    }

    // A scale's value is the raising gems held minus the lowering ones: a new game puts each at its start
    // threat, an event's change moves it by its value (up, or down when lucky) and marks it touched, and
    // the threat levels are spread over the values so that each level's least value reaches it.
    [Fact]
    public void ScalesStartAtTheirThreatAndEventChangesMoveTheirValue()
    {
        using GameSession session = GameSession.StartNewGame();
        ScalesHandler scales = Game.I.scalesHandler;

        Assert.NotEmpty(scales.GameplayScales);
        foreach (ScaleDefinition scale in scales.GameplayScales)
        {
            Assert.Equal(scale.StartThreat, scales.ThreatWithBoss(scale, false));

            int before = scales.GetRawValue(scale);
            scales.ApplyScaleChange(new ScaleChange { scale = scale, value = 3 }, 2, null);
            Assert.Equal(before + 6, scales.GetRawValue(scale));
            Assert.True(scales.ScaleWasAffectedByEvent(scale));

            scales.ApplyScaleChange(new ScaleChange { scale = scale, value = 2, lucky = true }, 1, null);
            Assert.Equal(before + 4, scales.GetRawValue(scale));
            scales.ApplyScaleChange(new ScaleChange { scale = scale, value = -20 }, 1, null);
            Assert.Equal(scale.Min, scales.GetRawValue(scale));
            Assert.Equal(0, scales.ThreatWithBoss(scale, false));
        }

        for (int threat = 1; threat <= Config.MAX_THREAT_FOR_STRENGTH; threat++)
        {
            int value = scales.ThreatToAttackValue(threat);
            Assert.Equal(threat, scales.ThreatFromValue(value));
            Assert.Equal(threat - 1, scales.ThreatFromValue(value - 1));
        }
        Assert.Equal(Config.MAX_THREAT_FOR_STRENGTH, scales.ThreatFromValue(Config.MAX_SCALE_VALUE));
    }

    // A boss adds its strength once: when it is near, the threat its scale shows (with the boss) is the
    // strength it is measured to arrive with, the scale's own threat plus the boss's modifier, as
    // EventController.ComputeScaleThreat adds it.
    [Fact]
    public void ANearBossAddsItsStrengthOnce()
    {
        using GameSession session = GameSession.StartNewGame();
        ScalesHandler scales = Game.I.scalesHandler;
        EventPrediction boss = Game.I.eventController.nextPredictionsList.Where(p => p.Boss).OrderBy(p => p.turnsBeforeArrival).First();
        ScaleDefinition scale = boss.ScaleDef;
        Assert.True(boss.saveData.StrengthMod > 0);

        while (boss.turnsBeforeArrival > GConfig.BossPredictionTurns)
        {
            foreach (ResourceType food in Game.I.pipsHandler.GetAllPips()[0].GetEdibleFood())
            {
                Game.I.resourcesHandler.ForceTo(food, 100);
            }
            session.PassDay();
        }
        int threat = scales.ThreatWithBoss(scale, false);
        int shown = scales.ThreatWithBoss(scale);
        Assert.Equal(threat + GConfig.I.BossStrengthMod, shown);
        Assert.Equal(threat + boss.saveData.StrengthMod, scales.StrengthMeasuredFromDangerOrThreat(scale, boss, false));
        Assert.Equal(shown, scales.StrengthMeasuredFromDangerOrThreat(scale, boss, false, true));
    }
}
