/// <summary>
/// The animated parts of a building's sprite (sails, smoke, leaves): they tick faster with the
/// wind.
/// </summary>
public class BuildingComposite
{
    public float TickSpeed { get; private set; } = 1f;

    public void SetTickSpeed(float speed)
    {
        TickSpeed = speed;
    }
}
