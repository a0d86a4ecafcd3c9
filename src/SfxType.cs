/// <summary>
/// The sound channels, each with its own volume and mute (AudioController).
/// </summary>
public enum SfxType
{
    Sfx,
    UI,
    Voice
}
