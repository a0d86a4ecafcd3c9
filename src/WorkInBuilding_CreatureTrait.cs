/*
 * A creature trait that allows work in buildings matched by AddedWorking. BonusCanWorkIn is true
 * for every matching building, and the filter's name serves as the target name.
 */
using UnityEngine;
using Cat.Localization;


internal class WorkInBuilding_CreatureTrait : CreatureTrait
{
    public BuildingSelectionFilters AddedWorking
        = new BuildingSelectionFilters();

    public override string EffectName { get { return "Cr_WorkInBuilding"; } }

    protected override string TargetName(int[] pars)
        => AddedWorking.GetPrettyName(false, false, false);
    
    public override bool BonusCanWorkIn(Building b)
        => AddedWorking.MatchesFilter(b, false, false);
}
