namespace Cat.Localization
{
    /// <summary>
    /// A text that may be localized (LocKey): its shown text, whether there is any, and whether it
    /// may bring its own tooltip.
    /// </summary>
    public interface IText
    {
    }
}
