/// <summary>
/// A change of a value popping up over what it happened to ("+2", "-1").
/// </summary>
public class DeltaPopUp : GameUIElement
{
}
