/// <summary>
/// How the neighbours of an affinity trait must match: all of them, at least one, or the raw count.
/// </summary>
public enum AffinityConditionChoice
{
    AtLeastOne,
    AllMustMatch,
    Raw
}
