/// <summary>
/// The cursor's look over an element (CursorGui.EnterCursor).
/// </summary>
public enum CursorType
{
    DEFAULT,
    ACTIVATE
}
