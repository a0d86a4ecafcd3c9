using System;

/// <summary>
/// Helpers on strings and texts shown to the player.
/// </summary>
public static class StringUtilities
{
    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// True for a string with any characters.
    /// </summary>
    public static bool Exists(this string s)
    {
        return !string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// The string with its first letter in upper case ("english" gives "English").
    /// </summary>
    public static string Capitalize(this string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return s;
        }
        return char.ToUpperInvariant(s[0]) + s.Substring(1);
    }

    /// <summary>
    /// The string in a rich-text colour tag; the hex colour may come with or without '#'.
    /// </summary>
    public static string HTMLColor(this string s, string hexColor)
    {
        if (!hexColor.StartsWith("#"))
        {
            hexColor = "#" + hexColor;
        }
        return "<color=" + hexColor + ">" + s + "</color>";
    }

    /// <summary>
    /// A play time in seconds as hours, minutes and seconds, e.g. "2:05:09".
    /// </summary>
    public static string ToPlayTimeText(float seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(0f, seconds));
        return $"{(int)time.TotalHours}:{time.Minutes:00}:{time.Seconds:00}";
    }
}
