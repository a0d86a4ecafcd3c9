// Stand-in for TouchKit (prime31's touch gesture library, global namespace): there is no touch input here, so the
// registered recognizers never recognise a gesture and their events never fire.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TKAbstractGestureRecognizer
{
}

public class TKPinchRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPinchRecognizer> gestureRecognizedEvent;

    /// <summary>Change of the distance between the two fingers since the last recognition.</summary>
    public float deltaScale;
}

public class TKPanRecognizer : TKAbstractGestureRecognizer
{
    public event Action<TKPanRecognizer> gestureRecognizedEvent;

    /// <summary>Movement of the touch since the last recognition.</summary>
    public Vector2 deltaTranslation;

    private readonly float minPanDistance;

    public TKPanRecognizer(float minPanDistance)
    {
        this.minPanDistance = minPanDistance;
    }
}

public class TouchKit
{
    private static readonly List<TKAbstractGestureRecognizer> gestureRecognizers = new List<TKAbstractGestureRecognizer>();

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        if (!gestureRecognizers.Contains(recognizer))
            gestureRecognizers.Add(recognizer);
    }
}
