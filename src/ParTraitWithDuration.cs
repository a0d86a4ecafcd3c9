using System;

/// <summary>
/// A trait together with the turns it still lasts (shown by TraitWithDurationIconUI).
/// </summary>
[Serializable]
public class ParTraitWithDuration
{
    public ParameterizedTrait trait;
    public int duration;
}
