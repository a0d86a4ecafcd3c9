/// <summary>
/// The phases of a worker's day at its building, in the order they happen (WorkAtBuildingMovement
/// only lets the phase move forward, comparing them with &lt;).
/// </summary>
public enum WorkAtBuildingPhase
{
    Start,
    FirstAction,
    Continue,
    End,
    Completed
}
