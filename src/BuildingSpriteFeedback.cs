using System.Collections;
using UnityEngine;

/// <summary>
/// The building's sprite as shown: its construction stage and the last motion it made (jump,
/// tremble, pulse).
/// </summary>
public class BuildingSpriteFeedback
{
    public BuildingComposite buildingComposite = new BuildingComposite();

    public int ShownStage { get; private set; }

    public void SetStage(int stage)
    {
        ShownStage = stage;
    }

    /// <summary>
    /// Moves the shown stage one step at a time towards the target, a period per step.
    /// </summary>
    public IEnumerator AnimateToTargetBuildingStageCO(float period, int targetStage = -1)
    {
        if (targetStage < 0)
        {
            yield return Wait(period);
            yield break;
        }
        while (ShownStage != targetStage)
        {
            ShownStage += targetStage > ShownStage ? 1 : -1;
            yield return Wait(period);
        }
    }

    private static IEnumerator Wait(float period)
    {
        if (period > 0 && !TConfig.I.FastPassTurn_PassTurnSpeed)
        {
            yield return new WaitForSeconds(period);
        }
    }

    public void Jumps(float period, float wavePeriod, float xMagnitude, float yMagnitude)
    {
    }

    public void Tremble(float period, float wavePeriod, float xMagnitude, float yMagnitude)
    {
    }

    public void Pulse(PulseType pulseType)
    {
    }
}
