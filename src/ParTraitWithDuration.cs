using System;

/// <summary>
/// A trait together with the turns it still lasts (shown by TraitWithDurationIconUI).
/// </summary>
[Serializable]
public class ParTraitWithDuration
{
    public ParameterizedTrait trait;
    public int duration;

    public ParTraitWithDuration()
    {
    }

    public ParTraitWithDuration(ParameterizedTrait trait, int duration)
    {
        this.trait = trait;
        this.duration = duration;
    }
}
