/*
 * Base for float modifiers that exposes a serialized float parameter asset through the Parameter
 * override.
 */
using UnityEngine;

[System.Serializable]
public abstract class FloatModifier : Modifier<float>{
    [SerializeField]
    private FloatGameParameter parameter;
    public override GameParameter<float> Parameter => parameter;
}
