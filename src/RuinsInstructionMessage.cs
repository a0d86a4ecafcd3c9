/// <summary>
/// Hint panel with no behavior of its own beyond InstructionMessage.
/// </summary>
public class RuinsInstructionMessage : InstructionMessage
{

}
