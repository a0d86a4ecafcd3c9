/// <summary>
/// Secondary building type, used by building filters (the dwellings are matched as a group).
/// </summary>
public enum BuildingType2
{
    None,
    Dwelling_Center,
    Dwelling_PipsPoor,
    Dwelling_PipsBasic,
    Dwelling_PipsMiddle,
    Dwelling_PipsNoble,
    Dwelling_Animals,
    Production_Food,
    Production_Materials,
    Production_Special
}
