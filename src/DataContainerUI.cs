/// <summary>
/// An item of data (icon and value) in a container of pop-ups.
/// </summary>
public class DataContainerUI : ValuedIconUI
{
}
