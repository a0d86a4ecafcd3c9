/// <summary>
/// The store platform (Steam). It is never running here, so it is never initialised and the game
/// takes its offline path.
/// </summary>
public static class PlatformManager
{
    public static bool Initialized
    {
        get { return false; }
    }
}
