/// <summary>
/// Kind of a game definition. The numeric values are stored in trait parameters (target and
/// condition references), so 0 must stay NONE and the order must not change.
/// </summary>
public enum GameDefinitionType
{
    NONE = 0,
    ResourceType = 1,
    CreatureDefinition = 2,
    EventDefinition = 3,
    BuildingDefinition = 4,
    CSSDefinition = 5,
    BSSDefinition = 6,
    TerrainDefinition = 7,
    LabelDefinition = 8,
    ElderDefinition = 9,
    PipDefinition = 10,
    RaceDefinition = 11,
    ScaleDefinition = 12,
    VIPDefinition = 13
}
