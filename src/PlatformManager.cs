/// <summary>
/// The store platform (Steam): initialised only when it runs; otherwise the game takes its offline
/// path.
/// </summary>
public static class PlatformManager
{
    public static bool Initialized
    {
        get { return false; }
    }
}
