/// <summary>
/// Family of a trait; its lowercase name is also the text prefix of the trait's keys.
/// </summary>
public enum TraitType
{
    Generic,
    Resource_Tag,
    Creature_Label,
    Event_Tag,
    Terrain_Trait,
    Building_Trait,
    Creature_Trait,
    CSS_Trait,
    BSS_Trait,
    Elder_Trait
}
