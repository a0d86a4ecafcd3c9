/// <summary>
/// Something that can carry special states (buildings).
/// </summary>
public interface ISSTarget
{
}
