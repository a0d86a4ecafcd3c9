/// <summary>
/// An effect that works on any kind of target (pips, creatures, buildings...), so any event
/// logic can carry it; the logic hands it its targets as game elements.
/// </summary>
public abstract class GameElementEventEffect : EventEffect<GameElement>
{
}
