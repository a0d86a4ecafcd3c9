/// <summary>
/// Flat modifiers that traits apply to a building.
/// </summary>
public enum ModifierType
{
    Damage_Resistance,
    Road_Mod,
    Storage_Mod
}
