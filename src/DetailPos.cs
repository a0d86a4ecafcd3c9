/// <summary>
/// Where a detail (hat, hair, chin) is drawn for a frame: in front of the creature or behind it.
/// </summary>
public enum DetailPos
{
    Front,
    Back
}
