/// <summary>
/// Which test Creature.GemFunc applies to a gem: matching a resource type or a scale.
/// </summary>
public enum GemFuncType
{
    Res,
    Scale
}
