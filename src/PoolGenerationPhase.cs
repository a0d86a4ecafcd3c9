/// <summary>
/// When an ObjectPool makes its first instances: while building the scene in the editor, or when
/// the game asks for the pool.
/// </summary>
public enum PoolGenerationPhase
{
    Editor,
    Game
}
