/// <summary>
/// Who speaks a text animated by AnimatedTextUI; it sets the pace of the letters.
/// </summary>
public enum TextBoxType
{
    Default,
    InGameCharacter
}
