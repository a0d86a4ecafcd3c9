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
}
