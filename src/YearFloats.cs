using System;
using UnityEngine;

/// <summary>
/// A value per year of the game; the last one goes on for the years after it.
/// </summary>
[Serializable]
public class YearFloats
{
    public float[] values = new float[0];

    public float Evaluate()
    {
        if (values == null || values.Length == 0) return 0f;

        int year = Mathf.Clamp(YearController.YearFromAbsDay(Game.CurrentDay), 0, values.Length - 1);
        return values[year];
    }
}
