/// <summary>
/// The animation of an event targeting the elder.
/// </summary>
public class ElderEventAnimation : EventAnimation<Elder>
{
}
