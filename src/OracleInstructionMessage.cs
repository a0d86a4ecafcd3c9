/// <summary>
/// Turn-based hint with no behavior of its own.
/// </summary>
public class OracleInstructionMessage : TurnInstructionMessage
{

}
