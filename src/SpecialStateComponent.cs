using System.Collections.Generic;

/// <summary>
/// The special states of one building: adds them, counts their turns, clears them, and lets
/// events cure them.
/// </summary>
public class SpecialStateComponent
{
    public List<BuildingSpecialStateLogic> SpecialStates = new List<BuildingSpecialStateLogic>();

    public int SpecialStatesNumber
    {
        get { return SpecialStates.Count; }
    }

    /// <summary>
    /// The creature special state that the building's states give to its workers: the first
    /// state's that has one.
    /// </summary>
    public CreatureSpecialStateDefinition CSSDefForAddition
    {
        get
        {
            for (int i = 0; i < SpecialStates.Count; i++)
            {
                if (SpecialStates[i].bssDef.workersCSS != null)
                {
                    return SpecialStates[i].bssDef.workersCSS;
                }
            }
            return null;
        }
    }

    public void ResetState(Building building, BuildingDefinition definition)
    {
        for (int i = SpecialStates.Count - 1; i >= 0; i--)
        {
            BuildingSpecialStateLogic ss = SpecialStates[i];
            SpecialStates.RemoveAt(i);
            if (ss != null)
            {
                UnityEngine.Object.Destroy(ss);
            }
        }
    }

    public void AddSS(BuildingSpecialStateLogic ss)
    {
        if (!SpecialStates.Contains(ss))
        {
            SpecialStates.Add(ss);
        }
    }

    /// <summary>
    /// The same state added again only starts its turns over. Returns true when it was already
    /// there.
    /// </summary>
    public bool RefreshDuration(BuildingSpecialStateDefinition bssDef)
    {
        BuildingSpecialStateLogic ss = GetSpecialState(bssDef);
        if (ss == null) return false;
        ss.ResetDuration();
        return true;
    }

    public bool CanAddSpecialState(BuildingSpecialStateDefinition bssDef)
    {
        return bssDef != null && !HasSpecialState(bssDef);
    }

    public bool HasSpecialState(BuildingSpecialStateDefinition bssDef)
    {
        return GetSpecialState(bssDef) != null;
    }

    public bool HasAnySpecialState(Alignment alignment = Alignment.NONE)
    {
        for (int i = 0; i < SpecialStates.Count; i++)
        {
            if (alignment == Alignment.NONE || SpecialStates[i].bssDef.alignment == alignment)
            {
                return true;
            }
        }
        return false;
    }

    public BuildingSpecialStateLogic GetSpecialState(int sequentialIndex)
    {
        if (sequentialIndex < 0 || sequentialIndex >= SpecialStates.Count) return null;
        return SpecialStates[sequentialIndex];
    }

    public BuildingSpecialStateLogic GetSpecialState(BuildingSpecialStateDefinition bssDef)
    {
        if (bssDef == null) return null;
        for (int i = 0; i < SpecialStates.Count; i++)
        {
            if (SpecialStates[i].bssDef == bssDef || SpecialStates[i].bssDef.ID == bssDef.ID)
            {
                return SpecialStates[i];
            }
        }
        return null;
    }

    public void ClearSpecialState(BuildingSpecialStateDefinition bssDef)
    {
        BuildingSpecialStateLogic ss = GetSpecialState(bssDef);
        if (ss == null) return;
        SpecialStates.Remove(ss);
        ss.Clear();
    }

    /// <summary>
    /// Clears the states of the alignment, all of them with NONE.
    /// </summary>
    public void ClearSpecialStates(Alignment ofAlignment = Alignment.NONE)
    {
        for (int i = SpecialStates.Count - 1; i >= 0; i--)
        {
            BuildingSpecialStateLogic ss = SpecialStates[i];
            if (ofAlignment == Alignment.NONE || ss.bssDef.alignment == ofAlignment)
            {
                SpecialStates.RemoveAt(i);
                ss.Clear();
            }
        }
    }

    /// <summary>
    /// One turn for every state; the ones that are over are cleared.
    /// </summary>
    public void UpdateSpecialStates()
    {
        List<BuildingSpecialStateLogic> states = new List<BuildingSpecialStateLogic>(SpecialStates);
        for (int i = 0; i < states.Count; i++)
        {
            BuildingSpecialStateLogic ss = states[i];
            if (!SpecialStates.Contains(ss)) continue;
            // A turn can ruin the building, which clears its states itself.
            if (!ss.UpdateTurn() && SpecialStates.Remove(ss))
            {
                ss.Clear();
            }
        }
    }

    /// <summary>
    /// An event that a state's traits repel cures the state.
    /// </summary>
    public void CheckEventReaction(EventDefinition eventDef)
    {
        for (int i = SpecialStates.Count - 1; i >= 0; i--)
        {
            BuildingSpecialStateLogic ss = SpecialStates[i];
            List<ParameterizedTrait> traits = ss.bssDef.AllTraits.r;
            for (int j = 0; j < traits.Count; j++)
            {
                if (traits[j].RepelsEvent(eventDef))
                {
                    SpecialStates.RemoveAt(i);
                    ss.Clear();
                    break;
                }
            }
        }
    }
}
