/// <summary>
/// Hint panel used for turn-based hints, with no behavior of its own.
/// </summary>
public class TurnInstructionMessage : InstructionMessage
{

}
