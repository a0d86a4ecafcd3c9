using UnityEngine;
using Cat.Localization;

/// <summary>
/// A terrain trait that limits a terrain resource maximum to 0.
/// </summary>
public class ZeroResourceTerrainTrait : TerrainTrait
{
    /// <summary>
    /// Set max parametric bonus to 0
    /// </summary>
    /// <param name="bDef"></param>
    /// <param name="resType"></param>
    /// <param name="value"></param>
    public override void FilterResourceMaxParametricBonus(BuildingDefinition bDef, ResourceType resType, ref float value)
    {
        // Overwrites rather than scales, so any earlier bonus on the value is discarded.
        value = 0;
    }

    /// <summary>
    /// Terrain cannot produce anything
    /// </summary>    
    public override bool CanProduce()
    {
        // Lets callers skip production entirely instead of relying on zero maxima.
        return false;
    }
}
