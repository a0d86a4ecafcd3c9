/// <summary>
/// A ValuedIconUI subtype that adds no members of its own.
/// </summary>
public class GameDefTypeIconUI : ValuedIconUI
{

}
