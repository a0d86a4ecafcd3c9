/// <summary>
/// How fast a creature moves (GConfig's creature speeds, in pixels per second). Pause stands still;
/// NONE (negative) means "no forced speed".
/// </summary>
public enum PipSpeedChoice
{
    NONE = -1,
    Walk = 0,
    Run = 1,
    ATTACK = 2,
    Flash = 3,
    Instant = 4,
    Pause = 5
}
