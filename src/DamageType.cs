/// <summary>
/// Kind of damage dealt to a building; only Attack damage is reduced by resistance.
/// </summary>
public enum DamageType
{
    Generic,
    Attack
}
