using UnityEngine;

/// <summary>
/// Keeps the cursor inside the game's window (option lock_cursor).
/// </summary>
public static class CursorLocker
{
    public static void ClampCursor()
    {
        Cursor.lockState = CursorLockMode.Confined;
    }

    public static void ReleaseCursor()
    {
        Cursor.lockState = CursorLockMode.None;
    }
}
