/*
 * Describes a building special state as data: its alignment, its traits, its effects on production
 * and spreading, and which buildings it may apply to. CanAffect filters buildings, and
 * IsProducingScaleGems tells whether the state yields a gem resource.
 */
using UnityEngine;

/// <summary>
/// A special state a building can be in (abandoned, on fire, off season...). Its traits
/// (BSSTraitDefinition) set damagePerTurn and the expansion flags when the definition is loaded.
/// </summary>
public class BuildingSpecialStateDefinition : GameElementDefinition
{
    [Header("Building special state")]
    public Alignment alignment = Alignment.Bad;
    public TraitDefinition[] traits = new TraitDefinition[0];
    [Tooltip("Only buildings of this family can get the state; None for all.")]
    public BuildingFamily onlyForFamily = BuildingFamily.None;
    public bool canAffectTasks;
    public int defaultTurnsDuration = -1;
    public int damagePerTurn;
    public bool expandsToNeighs;
    public bool movesToNeighs;
    public bool productionBlocked;
    public bool productionHalved;
    public float productionBonus;
    public bool dwellingBlocked;
    public bool growthBlocked;
    public bool allPipsBlocked;
    [Tooltip("The state gives this creature state to the building's workers.")]
    public CreatureSpecialStateDefinition workersCSS;
    public bool skipNotification;
    public bool showBlockingTraitOnError;
    [Tooltip("Set by the game itself (abandoned, unreachable...), not by events.")]
    public bool gameplayBased;
    public bool Unblockable;
    public string traitTag = "";
    [Tooltip("The state gives way to a state whose traitTag is this.")]
    public string overridenByTag = "";
    public Resource producedScaleGem;

    public override GameDefinitionType DefType => GameDefinitionType.BSSDefinition;

    /// <summary>
    /// The traits array is what the base definition uses as its default traits.
    /// </summary>
    protected override TraitDefinition[] DefaultTraits => traits;

    public Sprite Icon => SpecificIcon;

    public bool IsProducingScaleGems()
    {
        // Any non-zero max counts, including a negative one.
        return producedScaleGem != null && producedScaleGem.type != null && producedScaleGem.max != 0;
    }

    public bool CanAffect(Building building)
    {
        // Nothing is affected when there is no building or no definition.
        if (building == null || building.definition == null) return false;
        // Task buildings are excluded unless canAffectTasks is set. The family filter applies
        // after that, and None lets every other building through.
        if (!canAffectTasks && building.definition.IsTask()) return false;
        return onlyForFamily == BuildingFamily.None || building.definition.Family == onlyForFamily;
    }
}
