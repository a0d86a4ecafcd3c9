/// <summary>
/// A handler whose state is kept in one payload object, saved and loaded as a whole.
/// </summary>
public interface ISaveable
{
}
