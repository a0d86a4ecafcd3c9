/*
 * A creature trait that bars work in buildings matched by BuildingSelection. BonusCannotWorkIn is
 * true for every matching building, and the filter's name serves as the target name.
 */
using UnityEngine;
using Cat.Localization;


internal class NoWorkInBuilding_CreatureTrait : CreatureTrait
{
    public BuildingSelectionFilters BuildingSelection
        = new BuildingSelectionFilters();


    public override string EffectName => "Cr_NoWorkInBuilding";

    protected override string TargetName(int[] pars)
        => BuildingSelection.GetPrettyName(false, false, false);

    public override bool BonusCannotWorkIn(Building b)
        => BuildingSelection.MatchesFilter(b, false, false);
}
