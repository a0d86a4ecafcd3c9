using UnityEngine;
using System.Diagnostics;

public class FrameTimer : MonoBehaviour
{
    private Stopwatch stopwatch;

    public static FrameTimer I;

    /// <summary>
    /// Returns 0 before Awake has created the stopwatch.
    /// </summary>
    public long ElapsedMilliseconds => stopwatch?.ElapsedMilliseconds ?? 0;
    
    void Awake()
    {
        stopwatch = new Stopwatch();
        I = this;
    }

    // Update is called every frame, if the MonoBehaviour is enabled.
    private void Update()
    {
        stopwatch.Reset();
        stopwatch.Start();
    }
}
