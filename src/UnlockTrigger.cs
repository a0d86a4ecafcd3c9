/*
 * Serializable unlock condition made of statistic targets that must all be met at once; an empty
 * list never triggers.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UnlockTrigger
{
    public bool unlockAtEnd = false;
    public List<StatisticTarget> statisticTargets = new List<StatisticTarget>();

    public bool HasTrigger()
    {
        return statisticTargets.Count > 0;
    }
    
    public bool CheckTrigger()
    {
        if (statisticTargets.Count == 0)
            return false;

        bool satisfied = true;
        foreach (var statisticTarget in statisticTargets)
        {
            float value;
            // Percentage targets read the handler's percent for the same scope, type and parameter
            // instead of the raw value.
            if (statisticTarget.isPercentage)
                value = Game.I.statisticsHandler.GetPercent(statisticTarget.scope, statisticTarget.type, statisticTarget.parameter);
            else
                value = Game.I.statisticsHandler.GetValue(statisticTarget.scope, statisticTarget.type, statisticTarget.parameter);

            bool reached = value >= statisticTarget.targetValue;
            // Inverted targets need a value at most the target instead of at least; equality
            // passes either way, e.g. value 5 with target 5.
            if (statisticTarget.invertedCondition)
                reached = value <= statisticTarget.targetValue;

            if (!reached)
            {
                satisfied = false;
                break;
            }
        }

        return satisfied;
    }
}
