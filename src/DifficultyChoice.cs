/// <summary>
/// The difficulty of a story, from the easiest. The order counts: code compares choices
/// (e.g. HARDER and above) and the threat modifiers in Config/Difficulty.json follow it.
/// </summary>
public enum DifficultyChoice
{
    TUTORIAL,
    NORMAL,
    HARD,
    HARDER,
    VERYHARD,
}
