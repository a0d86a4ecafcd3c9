using System;

/// <summary>
/// Control flow with a safety limit.
/// </summary>
public static class Code
{
    /// <summary>
    /// Runs the body, then again while the condition holds, at most maxIterations times; throws
    /// when the condition still holds after the last one.
    /// </summary>
    public static void SafeDoWhile(Action body, Func<bool> condition, int maxIterations)
    {
        int iterations = 0;
        do
        {
            body();
            iterations++;
            if (!condition())
            {
                return;
            }
        }
        while (iterations < maxIterations);
        throw new Exception($"SafeDoWhile: condition still true after {maxIterations} iterations");
    }
}
