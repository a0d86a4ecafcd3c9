/// <summary>
/// A resource of the village's pool (the pool GUI's entries, which the controller's focus scrolls to).
/// </summary>
public class ResourcePopUpPool : ResourcePopUp
{
}
