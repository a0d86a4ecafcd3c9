/// <summary>
/// The animation of an event targeting pips.
/// </summary>
public class PipoEventAnimation : EventAnimation<Pipo>
{
}
