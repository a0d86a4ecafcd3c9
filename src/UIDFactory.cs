/// <summary>
/// Hands out unique ids, 1, 2, 3...; 0 stays free for "no id".
/// </summary>
public class UIDFactory
{
    private int last;

    public int Get()
    {
        last++;
        return last;
    }

    /// <summary>
    /// The ids up to lastUID count as given: the next Get gives lastUID + 1 (loaded elements keep
    /// their saved ids).
    /// </summary>
    public void Set(int lastUID)
    {
        last = lastUID;
    }
}
