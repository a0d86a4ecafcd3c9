/// <summary>
/// The colours of the pulse materials (MaterialHelper.GetPulseMaterial). NONE means no second colour.
/// </summary>
public enum PulseColor
{
    NONE,
    Yellow,
    Red,
    Green,
    White
}
