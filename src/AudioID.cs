/// <summary>
/// Key of a voice in a VoiceDict.
/// </summary>
public enum AudioID
{
    NONE,
}
