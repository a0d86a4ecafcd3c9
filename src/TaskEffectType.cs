/// <summary>
/// What a task building does to its terrain when the task completes.
/// </summary>
public enum TaskEffectType
{
    NONE,
    ChangeTerrain
}
