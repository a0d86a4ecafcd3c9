/// <summary>
/// What a building's production yields.
/// </summary>
public enum ProductionType
{
    Products,
    Creatures,
    Machines,
    Scales,
    ElderTraits,
    Task
}
