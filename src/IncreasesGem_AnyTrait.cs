/*
 * A parameterizable trait describing an increase of the Gem resource. The first icon is the target
 * definition's, the second is the gem type's, and Value is the gem's max.
 */
using UnityEngine;
using Cat.Localization;


public class IncreasesGem_AnyTrait : ParameterizableTraitDefinition
{
    public Resource Gem;

    public override Sprite Sprite1(int[] pars)
        => TargetDefRef(pars)?.GED.SpecificIcon;

    public override Sprite Sprite2(int[] pars)
        => Gem.type.SpecificIcon;

    /// <summary>
    /// The condition variant of the text is used whenever a building or creature condition is set.
    /// </summary>
    public override string EffectName
        => Condition.IsSet ? "Any_IncreasesCondition" : "Any_Increases";

    public override int Value => Gem.max;

    protected override string TargetName(int[] pars)
        => Gem.type.GetPrettyName(false);
}
