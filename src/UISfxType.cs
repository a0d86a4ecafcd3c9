/// <summary>
/// The sound a UI element makes when used.
/// </summary>
public enum UISfxType
{
    NONE,
    Back,
    Confirm
}
