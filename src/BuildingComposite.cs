/// <summary>
/// The animated parts of a building's sprite (sails, smoke, leaves): they tick faster with the
/// wind.
/// </summary>
public class BuildingComposite
{
    public void SetTickSpeed(float speed)
    {
    }
}
