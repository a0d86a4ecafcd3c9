using UnityEngine;

/// <summary>
/// The colours of texts: per kind of game definition, for danger levels, and a few named ones.
/// </summary>
public static class ColorHelper
{
    public const string AddedPink_Hex = "#F27BB5";

    public static readonly Color Black = new Color(0f, 0f, 0f, 1f);

    private static readonly Color lowDanger = new Color(1f, 0.85f, 0.3f, 1f);
    private static readonly Color highDanger = new Color(0.85f, 0.1f, 0.1f, 1f);

    /// <summary>
    /// The text in the colour of its kind of definition.
    /// </summary>
    public static string Colorize(string text, GameDefinitionType type)
    {
        return text.HTMLColor(HexOf(type));
    }

    /// <summary>
    /// From yellow at level 1 to red at the highest threat level.
    /// </summary>
    public static Color DangerHue(int level)
    {
        float t = Mathf.InverseLerp(1f, Config.MAX_THREAT_FOR_STRENGTH, level);
        return Color.Lerp(lowDanger, highDanger, t);
    }

    private static string HexOf(GameDefinitionType type)
    {
        switch (type)
        {
            case GameDefinitionType.ResourceType: return "#E0B050";
            case GameDefinitionType.CreatureDefinition: return "#8CC860";
            case GameDefinitionType.EventDefinition: return "#E06048";
            case GameDefinitionType.BuildingDefinition: return "#C89060";
            case GameDefinitionType.CSSDefinition: return "#B070D0";
            case GameDefinitionType.BSSDefinition: return "#7090E0";
            case GameDefinitionType.TerrainDefinition: return "#70A070";
            default: return "#FFFFFF";
        }
    }
}
