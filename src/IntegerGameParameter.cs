/*
 * Integer game parameter asset whose Value property is overridden to return Get().
 */
using UnityEngine;

[CreateAssetMenu]
public class IntegerGameParameter : GameParameter<int>
{
    public override int Value => Get();
}
