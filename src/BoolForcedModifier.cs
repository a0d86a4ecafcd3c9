/*
 * Bool modifier asset whose Apply ignores the incoming value and always returns forceValue.
 */
using UnityEngine;

[System.Serializable,CreateAssetMenu]
public class BoolForcedModifier : BoolModifier
{
    [UnityEngine.Header("Modifier")]
    public bool forceValue;

    public override bool Apply(bool fromValue)
    {
        return forceValue;
    }
}
