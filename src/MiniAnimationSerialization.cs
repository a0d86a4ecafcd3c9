/// <summary>
/// Imported with "using static" by the mini animations for the serialization helpers they share;
/// none of them needs one yet, so it is empty.
/// </summary>
public static class MiniAnimationSerialization
{
}
