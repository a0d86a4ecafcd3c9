/// <summary>
/// How an affinity trait changes a building's output once its condition is evaluated.
/// </summary>
public enum AffinityEffectChoice
{
    None,
    FullOrZero,
    SingleBonus,
    MultiBonus,
    SingleMalus,
    ParametricBonus,
    Depleting
}
