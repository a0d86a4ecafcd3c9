/// <summary>
/// Derives from GameDefIconUI and adds no members of its own.
/// </summary>
public class GameDefValuedIconUI : GameDefIconUI
{

}
