/// <summary>
/// Special rules an elder can bring, checked by name through the elder definition handler.
/// </summary>
public enum CustomElderTraitTag
{
    None,
    ChaoticEvents,
    MalusOnAnimalDeath,
    BonusOnPlantGrowth,
    MoreMiniEvents
}
