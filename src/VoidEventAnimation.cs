/// <summary>
/// The animation of an event without targets.
/// </summary>
public class VoidEventAnimation : EventAnimation<VoidGameElement>
{
}
