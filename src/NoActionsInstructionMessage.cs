/// <summary>
/// Hint panel with no behavior of its own beyond InstructionMessage.
/// </summary>
public class NoActionsInstructionMessage : InstructionMessage
{

}
