/// <summary>
/// Pause stack: each open panel that pauses pushes, and pulls when it closes; the game is paused
/// while any push is left.
/// </summary>
public static class Pause
{
    private static int count;

    public static bool On
    {
        get { return count > 0; }
    }

    public static void Push()
    {
        count++;
    }

    public static void Pull()
    {
        if (count > 0)
        {
            count--;
        }
    }
}
