using System;

using UnityEngine;

using Cat.Localization;

/// <summary>
/// Traits associated with resource terrains.
/// </summary>
public class TerrainTrait : TraitDefinition
{
    public override TraitType TraitType
    {
        get { return TraitType.Terrain_Trait; }
    }

    public override GameDefinitionType AssignedToType { get { return GameDefinitionType.TerrainDefinition; } }

    // To handle creating a single trait for each terrain
    public override bool isMasked { get { return true; } }

    /// <summary>
    /// A method  for modifying a terrain's resource spawn bonus within the defined limits.
    /// </summary>
    /// <param name="bDef"></param>
    /// <param name="resType"></param>
    /// <param name="value"></param>
    public virtual void FilterResourceMaxParametricBonus(BuildingDefinition bDef, ResourceType resType, ref float value)
    {
    }

    /// <summary>
    /// A method  for modifying a resource node's resource delta.
    /// </summary>
    /// <param name="resType"></param>
    /// <param name="value"></param>
    public virtual void FilterResourceDelta(ResourceType resType, ref float value)
    {
    }

    /// <summary>
    /// Can this terrain produce any resources at all?
    /// </summary>
    public virtual bool CanProduce()
    {
        return true;
    }

    public override string CreatePrettyName()
    {
        // Only the part of the asset name before the first underscore forms the key, so "Forest_2"
        // and "Forest_3" share text.
        return LocalizationEngine.GetText(TextSuffix + name.Split('_')[0]);
    }

    public override string GetDescription()
    {
        // An explicit traitNameKey takes precedence over the name-derived key.
        if (!String.IsNullOrEmpty(traitNameKey))
        {
            return LocalizationEngine.GetText("desc_" + TextSuffix + traitNameKey);
        }

        var s = TextSuffix + name.Split('_')[0];

        return LocalizationEngine.GetText("desc_" + s);
    }

    public virtual Resource ScaleGem
    {
        get
        {
            return null;
        }
    }
    /// <summary>
    /// Always false here and not virtual, so subclasses overriding ScaleGem do not change it.
    /// </summary>
    public bool HasScaleGem
    {
        get
        {
            return false;
        }
    }

}
