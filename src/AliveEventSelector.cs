using System.Collections.Generic;

/// <summary>
/// A selector of living targets (pips...): it takes its number of the possible targets at
/// random.
/// </summary>
public abstract class AliveEventSelector<T> : EventSelector<T>
{
    public override List<T> Select(bool checkOnly)
    {
        return EventSelectorHelper.SelectNumber(GetPossibleTargets(), this);
    }
}
