using System;

/// <summary>
/// An amount of one resource type. max is the amount the resource stands for (a cost, an output,
/// a stock entry); current is the amount in use right now: max until ForceTo overrides it, and
/// SetToMaximum brings it back.
/// </summary>
[Serializable]
public class Resource
{
    public ResourceType type;
    public int max;

    [NonSerialized]
    private int forcedCurrent;
    [NonSerialized]
    private bool isForced;

    public int current
    {
        get { return isForced ? forcedCurrent : max; }
        set
        {
            forcedCurrent = value;
            isForced = true;
        }
    }

    public Resource()
    {
    }

    public Resource(ResourceType type, int value)
    {
        this.type = type;
        max = value;
    }

    public static Resource Copy(Resource from)
    {
        Resource copy = new Resource(from.type, from.max);
        copy.forcedCurrent = from.forcedCurrent;
        copy.isForced = from.isForced;
        return copy;
    }

    public string name
    {
        get { return type != null ? type.name : "NULL"; }
    }

    public void SetToMaximum()
    {
        isForced = false;
    }

    /// <summary>
    /// Sets the current amount only; max stays, so SetToMaximum undoes it.
    /// </summary>
    public void ForceTo(int value)
    {
        current = value;
    }

    public bool IsCreature()
    {
        return type != null && type.IsCreature;
    }

    public bool IsMachine()
    {
        return type != null && type.IsMachine;
    }

    public bool IsTerrainTrait()
    {
        return type != null && type.IsTerrainTrait;
    }

    public bool IsElderTrait()
    {
        return type != null && type.IsElderTrait;
    }

    public CreatureDefinition GetRelatedCreatureDefinition()
    {
        return type != null ? type.GetRelatedCreatureDefinition() : null;
    }

    /// <summary>
    /// True for a scale gem of the given scale that works in the given direction.
    /// </summary>
    public bool MatchesScale(ScaleDefinition scale, bool forLowering)
    {
        return type != null && type.MatchesScale(scale, forLowering);
    }

    public override string ToString()
    {
        return $"{name} {current}/{max}";
    }
}
