using System;
using UnityEngine;

/// <summary>
/// A curve over the length of a game: Evaluate reads it at the current day, as a fraction of the
/// whole game (0 at the start, 1 at the end).
/// </summary>
[Serializable]
public class TimelineCurve
{
    public AnimationCurve curve = new AnimationCurve();

    public float Evaluate()
    {
        return Evaluate(Game.CurrentDay);
    }

    public float Evaluate(int absDay)
    {
        float t = YearController.PercentDayTotalGameFromAbsDay(absDay, true);
        return curve.Evaluate(t);
    }
}
