/*
 * An asset describing a race of pips: its icon, morph, default traits and base food, plus flags
 * that turn off reproduction, race mixing, housing, food and death. Overrides expose these as the
 * definition type, icon, diet base food and default traits.
 */
using UnityEngine;

[CreateAssetMenu]
public class RaceDefinition : SubPipDefinition
{
    [Header("Race")]
    public Sprite Icon;
    public MorphDefinition morph;
    public TraitDefinition[] traits;

    public bool NoReproduction;
    public bool NoMixRace;
    public bool NoHousing;
    public bool NoFood;
    public bool NoDeath;

    public ResourceType BaseFood;
    public override ResourceType DietBaseFood => BaseFood;

    public override GameDefinitionType DefType => GameDefinitionType.RaceDefinition;
    public override Sprite SpecificIcon => this.Icon;
    public override bool HasHeadgearIcon => true;
    protected override TraitDefinition[] DefaultTraits => traits;
}
