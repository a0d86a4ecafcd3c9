/// <summary>
/// An action with its parameter (the definition it is about, by ID, for the actions that take
/// one).
/// </summary>
public class ActionAssignment
{
    public WorkAction Action;
    public int Param;

    public ActionAssignment(WorkAction action, int param = 0)
    {
        Action = action;
        Param = param;
    }

    public override string ToString()
    {
        return Param == 0 ? Action.ToString() : $"{Action}({Param})";
    }
}
