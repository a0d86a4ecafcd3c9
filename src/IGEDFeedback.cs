using UnityEngine;

/// <summary>
/// Something a tooltip, an icon or the encyclopedia can tell about: its name, description and icon,
/// and the definition behind it.
/// </summary>
public interface IGEDFeedback
{
    string GetPrettyName(bool forceNoColor = false);
    string GetDescription();
    Sprite SpecificIcon { get; }
    GameElementDefinition GDef { get; }
    bool IsUnlocked();
}
