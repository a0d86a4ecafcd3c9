/*
 * Caches the strings "0" to "9999" in numbers so callers can index instead of formatting; the
 * array is null until InitNumbers runs.
 */
using UnityEngine;

public static class NumbersHelper
{
    public static string[] numbers;

    public static void InitNumbers()
    {
        numbers = new string[10000];
        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i] = i.ToString();
        }
    }
}
