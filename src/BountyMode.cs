/// <summary>
/// What a resource bounty terrain trait boosts: matching resources or matching buildings.
/// </summary>
public enum BountyMode
{
    Resource,
    Building
}
