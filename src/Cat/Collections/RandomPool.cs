namespace Cat.Collections
{
    /// <summary>
    /// A pool of values to be drawn at random. EventController keeps one for the event natures but
    /// does not draw from it yet, so it has no members.
    /// </summary>
    public class RandomPool<T>
    {
    }
}
