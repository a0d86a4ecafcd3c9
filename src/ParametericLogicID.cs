/// <summary>
/// Identifies the rule of a ParametericLogicTrait, queried through GTH on the global traits.
/// </summary>
public enum ParametericLogicID
{
    None,
}
