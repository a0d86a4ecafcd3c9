/// <summary>
/// The objects of the sky screen; NONE is left out of the screen's list.
/// </summary>
public enum SkyObjectType
{
    NONE,
    SUN,
    MOON
}
