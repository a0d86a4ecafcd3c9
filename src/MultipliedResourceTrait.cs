/*
 * A resource trait that multiplies an output by value, floored at zero; the parameter is ignored.
 */
using Cat.Localization;
using UnityEngine;


public class MultipliedResourceTrait : ResourceTrait
{
    public float value;

    /// <summary>
    /// The factor is truncated, so 1.5 reports 1.
    /// </summary>
    public override int Value => (int)value;

    public override float FilterOutputValue(float tmpValue, int paramValue)
    {
        return Mathf.Max(0, tmpValue*value);
    }
}
