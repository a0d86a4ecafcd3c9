/// <summary>
/// Marks a plain serializable payload that a save wrapper writes as a whole.
/// </summary>
public interface ISaveData
{
}
