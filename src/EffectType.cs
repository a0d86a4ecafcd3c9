/// <summary>
/// What an event effect does; NONE stands for "any effect" where a filter is asked.
/// </summary>
public enum EffectType
{
    NONE = 0,
    Nothing = 1,
    Mystery = 2,
    Choice = 3,
    ResourceAdd = 4,
    ResourceRemove = 5,
    ResourceTransform = 6,
    BuildingSS = 7,
    CreatureSS = 8,
    PipSS = 9,
    PipSSPlus = 10,
    PipSSMinus = 11,
    PipSSCure = 12,
    CreatureAdd = 13,
    CreatureDeath = 14,
    PipAdd = 15,
    PipDeath = 16,
    PipExile = 17,
    ScaleChange = 18,
    Trait = 21,
}
