/// <summary>
/// The seasons of the year; the apocalypse is the last "season" of a game.
/// </summary>
public enum Season
{
    WINTER = 0,
    SPRING = 1,
    SUMMER = 2,
    AUTUMN = 3,
    APOCALYPSE = 4,
}
