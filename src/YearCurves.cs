using System;
using UnityEngine;

/// <summary>
/// A curve per year of the game: the current year's curve, read at how far the current season
/// is into the year.
/// </summary>
[Serializable]
public class YearCurves
{
    public AnimationCurve[] curves = new AnimationCurve[0];

    public float Evaluate()
    {
        if (curves == null || curves.Length == 0) return 0f;

        int day = Game.CurrentDay;
        int year = Mathf.Clamp(YearController.YearFromAbsDay(day), 0, curves.Length - 1);
        AnimationCurve curve = curves[year];
        if (curve == null) return 0f;

        return curve.Evaluate(YearController.PercentDayInYearFromAbsDay(day));
    }
}
