using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets shader properties on the material of a UI graphic.
/// </summary>
public static class MaterialPropUtils
{
    /// <summary>
    /// Sets the float on the graphic's material; give the graphic its own copy of the material
    /// first when others share it.
    /// </summary>
    public static void SetMaterialFloat(Graphic graphic, string property, float value)
    {
        graphic.material.SetFloat(property, value);
    }
}
