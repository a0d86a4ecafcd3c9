using System;

/// <summary>
/// One production recipe of a building: what it takes, what it gives, and over how many
/// production stages.
/// </summary>
[Serializable]
public class ResourceExchange
{
    public Resource[] inputResources = new Resource[0];
    public Resource[] outputResources = new Resource[0];
    public int nProductionStages = 1;
}
