/// <summary>
/// The turns an action takes.
/// </summary>
public class SubTurnCost
{
    public int Turns;

    public SubTurnCost()
    {
    }

    public SubTurnCost(int turns)
    {
        Turns = turns;
    }
}
