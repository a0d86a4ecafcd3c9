/// <summary>
/// A handler that can drop the state of the current game, so a new one can start or a save be
/// loaded (Game.ClearGame).
/// </summary>
public interface IClearable
{
    void Clear();
}
