/*
 * A creature trait that makes a sub-pip definition skilled in buildings matched by AddedSkilled.
 * Adding it writes the filter and SkillLevel into the definition. Removing it clears the filter
 * and resets the level to 1.
 */
using UnityEngine;
using Cat.Localization;


internal class SkilledInBuilding_CreatureTrait : CreatureTrait
{
    public BuildingSelectionFilters AddedSkilled
        = new BuildingSelectionFilters();
    public int SkillLevel = 1;
    public override int Value => SkillLevel;


    public override string EffectName => "Cr_SkilledInBuilding";

    protected override string TargetName(int[] pars)
        => AddedSkilled.GetPrettyName(false, false, false);


    /// <summary>
    /// ged must be a SubPipDefinition, because the cast yields null otherwise. A later add replaces
    /// an earlier one's filter and level.
    /// </summary>
    public override void AddDynamicTo(GameElementDefinition ged,int dynParam0)
    {
        (ged as SubPipDefinition).DynamicSkill = AddedSkilled;
        (ged as SubPipDefinition).SkillLevel = SkillLevel;
    }

    /// <summary>
    /// The reset does not check which trait set the current values.
    /// </summary>
    public override void RemoveDynamicFrom(GameElementDefinition ged,
                                           int dynPar0)
    {
        (ged as SubPipDefinition).DynamicSkill = null;
        (ged as SubPipDefinition).SkillLevel = 1;
    }
}
