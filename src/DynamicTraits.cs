using System;
using System.Collections.Generic;

/// <summary>
/// The traits an element got during the game (from events, tags...), each with the turns it still
/// lasts; a duration of 0 or less lasts for good.
/// </summary>
[Serializable]
public class DynamicTraits
{
    [Serializable]
    public class TraitPair
    {
        public ParameterizedTrait ptr;
        public int duration;

        public TraitPair()
        {
        }

        public TraitPair(ParameterizedTrait ptr, int duration)
        {
            this.ptr = ptr;
            this.duration = duration;
        }

        public bool IsPermanent => duration <= 0;
    }

    public List<TraitPair> Pairs = new List<TraitPair>();

    public void Add(ParameterizedTrait ptr, int duration)
    {
        Pairs.Add(new TraitPair(ptr, duration));
    }

    /// <summary>
    /// Removes the first pair holding ptr (or, failing that, the same trait).
    /// </summary>
    public void Remove(ParameterizedTrait ptr)
    {
        int index = Pairs.FindIndex(x => x.ptr == ptr);
        if (index < 0 && ptr != null)
        {
            index = Pairs.FindIndex(x => x.ptr != null && x.ptr.trait == ptr.trait);
        }
        if (index >= 0)
        {
            Pairs.RemoveAt(index);
        }
    }

    public bool Any()
    {
        return Pairs.Count > 0;
    }

    public bool Has(TraitDefinition trait)
    {
        return Pairs.Exists(x => x.ptr != null && x.ptr.trait == trait);
    }

    /// <summary>
    /// Counts one turn down for the traits with a duration and removes (and returns) the ones that
    /// ran out.
    /// </summary>
    public List<ParameterizedTrait> DecreaseDurations()
    {
        List<ParameterizedTrait> expired = new List<ParameterizedTrait>();
        for (int i = Pairs.Count - 1; i >= 0; i--)
        {
            TraitPair pair = Pairs[i];
            if (pair.IsPermanent) continue;
            pair.duration--;
            if (pair.duration <= 0)
            {
                expired.Add(pair.ptr);
                Pairs.RemoveAt(i);
            }
        }
        return expired;
    }

    public void Clear()
    {
        Pairs.Clear();
    }
}
