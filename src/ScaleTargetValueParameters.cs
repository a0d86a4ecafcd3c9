/*
 * Maps the current day, or a forced one, to a value that rises linearly between a start and an end
 * point of the game and stays at the min or max outside them. Example: start 20, end 60, current
 * 0.4 gives (0.4-0.2)/(0.6-0.2)=0.5; with min 10, max 50 and BalanceDelta 1, max becomes 0.6 and
 * the result is 0.1+0.5*0.5=0.35.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ScaleTargetValueParameters
{
    public ScaleDefinition scaleDef;
    public int StartTurnPercent;
    public int EndTurnPercent;
    public int MinValuePercent;
    public int MaxValuePercent;

    public int DifficultyDelta;
    public int BalanceDelta;
    public float EarlierOmensDelta;

    public float Evaluate(int forcedDay = -1)
    {
        int currDay = Game.CurrentDay;
        if (forcedDay >= 0) currDay = forcedDay;

        float currPercent = YearController.PercentDayTotalGameFromAbsDay(currDay, true);

        float startPercent = StartTurnPercent / 100f;
        float endPercent = EndTurnPercent / 100f;
        endPercent += EarlierOmensDelta;

        float targetPercent = ((currPercent - startPercent) / (endPercent - startPercent));
        targetPercent = Mathf.Clamp01(targetPercent);

        float minValuePercent = MinValuePercent / 100f;
        float maxValuePercent = MaxValuePercent / 100f;
        maxValuePercent += BalanceDelta * 0.1f;

        targetPercent = minValuePercent + ((maxValuePercent - minValuePercent) * targetPercent);

        return targetPercent;
    }
}
