using System.Collections.Generic;

/// <summary>
/// What an action costs: its turns and the resources paid (or, for gain actions, received).
/// </summary>
public class ActionCost : SubTurnCost
{
    public List<Resource> Resources = new List<Resource>();

    public ActionCost()
    {
    }

    public ActionCost(int turns, IEnumerable<Resource> resources) : base(turns)
    {
        if (resources != null)
        {
            foreach (var r in resources)
            {
                if (r == null) continue;
                Resource copy = Resource.Copy(r);
                copy.SetToMaximum();
                Resources.Add(copy);
            }
        }
    }
}
