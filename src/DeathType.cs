/// <summary>
/// How a creature left the village: it died (its corpse stays until buried) or it disappeared.
/// </summary>
public enum DeathType
{
    Death,
    Disappear
}
