/// <summary>
/// One-instance plain class reached through I, created on first use.
/// </summary>
public class BasicSingleton<T> where T : class, new()
{
    private static T instance;

    public static T I
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
