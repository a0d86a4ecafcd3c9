/// <summary>
/// Good or bad nature of an event tag or special state. NONE is the same value as None.
/// </summary>
public enum Alignment
{
    None = 0,
    Good = 1,
    Bad = 2,
    NONE = None
}
