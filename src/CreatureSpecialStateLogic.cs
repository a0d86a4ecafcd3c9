/// <summary>
/// One special state a creature is in (hungry, sick, inspired...): its definition and the turns it
/// still lasts (a negative count lasts until cured).
/// </summary>
public class CreatureSpecialStateLogic
{
    public CreatureSpecialStateDefinition cssDef;
    public int lastingTurns = -1;

    public CreatureSpecialStateLogic()
    {
    }

    public CreatureSpecialStateLogic(CreatureSpecialStateDefinition cssDef, int lastingTurns)
    {
        this.cssDef = cssDef;
        this.lastingTurns = lastingTurns;
    }

    public bool IsPermanent
    {
        get { return lastingTurns < 0; }
    }

    /// <summary>
    /// One turn passes. Returns false when the state is over.
    /// </summary>
    public bool UpdateTurn()
    {
        if (IsPermanent)
        {
            return true;
        }
        lastingTurns--;
        return lastingTurns > 0;
    }
}
