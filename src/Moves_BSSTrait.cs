/*
 * A building special-state trait that sets movesToNeighs when applied and clears it on removal,
 * ignoring the dynamic parameter.
 */
using UnityEngine;
using Cat.Localization;


internal class Moves_BSSTrait : BSSTraitDefinition
{
    public override string EffectName { get { return "bss_Moves"; } }


    public override void AddDynamicTo(BuildingSpecialStateDefinition def, int dynPar0)
        => def.movesToNeighs = true;    


    public override void RemoveDynamicFrom(BuildingSpecialStateDefinition def, int dynPar0)
        => def.movesToNeighs = false;
}
