/// <summary>
/// The content packs a definition can belong to; ExpansionChecker tells which are available.
/// </summary>
public enum GameExpansion
{
    BASE,
    NOBLES,
    MERCHANTS,
    FAITH,
    WARFARE,
    China,
    Desert,
    Prison,
    Experimental,
    SECRET,
    NONE
}
