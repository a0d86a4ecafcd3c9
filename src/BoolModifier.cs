/*
 * Base for bool modifiers that exposes a serialized bool parameter asset through the Parameter
 * override.
 */
using UnityEngine;

[System.Serializable]
public abstract class BoolModifier : Modifier<bool>{
    [SerializeField]
    private BoolGameParameter parameter;
    public override GameParameter<bool> Parameter => parameter;
}
