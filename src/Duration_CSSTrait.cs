/*
 * A creature special-state trait that scales a duration. Its value multiplies the dynamic
 * parameter, and the sign of that value picks the effect name.
 */
using UnityEngine;
using Cat.Localization;


public class Duration_CSSTrait : CSSTraitDefinition
{
    public int value = 1;

    public override int Value => value;


    /// <summary>
    /// For example, value 2 and v 3 give 6, while a negative value gives a negative result.
    /// </summary>
    public override int ParametericValueDyn(int v)
        => value * v;

    public override string EffectName
    {
        get
        {
            // Zero counts as decreased, so value 0 shows the decreased-duration text.
            return (Value <= 0 ? "css_DecreasedDuration" : "css_IncreasedDuration");
        }
    }

    public override void AddDynamicTo(CreatureSpecialStateDefinition def,
                                      int dynParam0)
    {}

    public override void RemoveDynamicFrom(CreatureSpecialStateDefinition def,
                                           int dynParam0)
    {}
}
