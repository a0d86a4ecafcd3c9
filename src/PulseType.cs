/// <summary>
/// The kind of a feedback pulse.
/// </summary>
public enum PulseType
{
    Neutral,
    Correct,
    Error
}
