using UnityEngine;

/// <summary>
/// The smoke of a building's chimney: its rate (puffs per second) and colour over its life, bent
/// by the wind.
/// </summary>
public class FXSmoke : SpecialFX
{
    public void SetSmokeParameters(float smokeRate, Gradient smokeGradient)
    {
    }
}
