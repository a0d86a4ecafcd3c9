/*
 * A building special-state trait that copies the dynamic parameter into the state definition's
 * damagePerTurn when applied. It resets damagePerTurn to zero on removal. The Damage field only
 * supplies Value.
 */
using UnityEngine;
using Cat.Localization;


internal class Damages_BSSTrait : BSSTraitDefinition
{
    public int Damage = 1;
    public override string EffectName { get { return "bss_Damages"; } }
    public override int Value { get { return Damage; } }


    public override void AddDynamicTo(BuildingSpecialStateDefinition def, int dynPar0)
        => def.damagePerTurn = dynPar0;


    public override void RemoveDynamicFrom(BuildingSpecialStateDefinition def, int dynPar0)
        => def.damagePerTurn = 0;
}
