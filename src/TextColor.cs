/// <summary>
/// The text colours with a font material (FontMaterialHelper).
/// </summary>
public enum TextColor
{
    WHITE,
    BLACK,
    BROWN,
    RED
}
