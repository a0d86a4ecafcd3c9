/// <summary>
/// Seasonal look of the game, chosen by GConfig.HolidayVersion.
/// </summary>
public enum HolidayVersion
{
    Base,
    Halloween
}
