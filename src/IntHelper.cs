/// <summary>
/// Helpers on integers.
/// </summary>
public static class IntHelper
{
    /// <summary>
    /// Moves the value by step inside [min, max], wrapping around at either end.
    /// </summary>
    public static void Loop(ref int value, int step, int min, int max)
    {
        if (max < min)
        {
            value = min;
            return;
        }
        int span = max - min + 1;
        int offset = (value - min + step) % span;
        if (offset < 0)
        {
            offset += span;
        }
        value = min + offset;
    }
}
