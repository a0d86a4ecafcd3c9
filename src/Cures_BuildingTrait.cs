/// <summary>
/// The building cures villagers of a creature special state (Action_CureCSS); without a state it
/// cures every bad one.
/// </summary>
public class Cures_BuildingTrait : BuildingTrait
{
    [UnityEngine.Tooltip("The state cured; null cures every bad state.")]
    public CreatureSpecialStateDefinition cssDef;

    public override string EffectName => "cures";

    public override bool VisualizedOnTerrain => false;

    /// <summary>
    /// Names the state actually cured, or returns an empty string when every bad state is cured.
    /// </summary>
    protected override string TargetName(int[] pars)
    {
        CreatureSpecialStateDefinition target = ActualCSS(pars);
        return target != null ? target.GetPrettyName() : string.Empty;
    }

    /// <summary>
    /// A target reference in pars takes priority over cssDef. If its GED is not a
    /// CreatureSpecialStateDefinition, the result is null, which means every bad state is cured.
    /// </summary>
    private CreatureSpecialStateDefinition ActualCSS(int[] pars)
    {
        if (HasTargetDefRef(pars))
        {
            return TargetDefRef(pars).GED as CreatureSpecialStateDefinition;
        }
        return cssDef;
    }

    public override bool CanCure(CreatureSpecialStateDefinition def, int[] pars)
    {
        CreatureSpecialStateDefinition target = ActualCSS(pars);
        // With no target, any state of Bad alignment can be cured, and a null state cannot. With a
        // target, only that exact definition matches.
        if (target == null) return def != null && def.alignment == Alignment.Bad;
        return target == def;
    }
}
