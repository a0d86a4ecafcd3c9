/// <summary>
/// The animation of an event targeting creatures.
/// </summary>
public class CreatureEventAnimation : EventAnimation<Creature>
{
}
