using Cat.Localization;
using UnityEngine;

/// <summary>
/// A special state a creature can be in (hungry, sick...). Its traits (CSSTraitDefinition) set the
/// flags below when the definition is loaded.
/// </summary>
public class CreatureSpecialStateDefinition : GameElementDefinition
{
    [Header("Creature special state")]
    public Alignment alignment = Alignment.Bad;
    public TraitDefinition[] traits = new TraitDefinition[0];
    [Tooltip("Turns the state lasts when no duration is given; -1 lasts until cured.")]
    public int defaultTurnsDuration = -1;
    public bool cannotWork;
    public bool cannotParticipateInEvents;
    public bool expandsToOthers;
    public float expansionChance;
    public bool willKillAtEnd;
    public bool skipNotification;

    public override GameDefinitionType DefType => GameDefinitionType.CSSDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;

    public Sprite Icon => SpecificIcon;

    public override string GetPrettyName(bool forceNoColor = false)
    {
        string key = string.IsNullOrEmpty(prettyNameKey) ? name.ToLower() : prettyNameKey;
        return LocalizationEngine.GetText(key);
    }
}
