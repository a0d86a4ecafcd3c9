/// <summary>
/// What a speaking creature shows in its balloon.
/// </summary>
public enum SpeakBalloonType
{
    babble,
    happy,
    sing,
    yes,
}
