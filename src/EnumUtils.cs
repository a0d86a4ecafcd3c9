using System;

/// <summary>
/// Enum values from their names, ignoring case.
/// </summary>
public static class EnumUtils
{
    /// <summary>
    /// The value of that name; throws for a name the enum does not have.
    /// </summary>
    public static T Parse<T>(string name) where T : struct, Enum
    {
        return (T)Enum.Parse(typeof(T), name, true);
    }

    /// <summary>
    /// False, with a warning in the log, for a name the enum does not have.
    /// </summary>
    public static bool TryParse<T>(string name, out T value) where T : struct, Enum
    {
        if (TryParseSilent(name, out value))
        {
            return true;
        }
        UnityEngine.Debug.LogWarning($"'{name}' is not a {typeof(T).Name}");
        return false;
    }

    public static bool TryParseSilent<T>(string name, out T value) where T : struct, Enum
    {
        if (Enum.TryParse(name, true, out value) && Enum.IsDefined(typeof(T), value))
        {
            return true;
        }
        value = default(T);
        return false;
    }
}
