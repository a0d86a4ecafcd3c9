using System.Collections.Generic;

/// <summary>
/// The focus state shared by all the focus groups.
/// </summary>
public static class FocusGroupStatics
{
    public static List<InputFocusGroupNonGeneric> AllGroups = new List<InputFocusGroupNonGeneric>();

    /// <summary>
    /// The group whose items the keys move through; null when none.
    /// </summary>
    public static InputFocusGroupNonGeneric CurrentlyFocused;

    /// <summary>
    /// A special focus (a tutorial step, a forced choice) is on: only what ignores it takes input.
    /// </summary>
    public static bool InSpecialFocus;

    /// <summary>
    /// The groups stop reading input (during a transition).
    /// </summary>
    public static bool PauseFocusUpdate;
}
