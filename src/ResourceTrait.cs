/*
 * Base for traits assigned to resource types, typed as resource tags. FilterOutputValue is the
 * hook subclasses override to reshape a resource output.
 */
using System.Collections.Generic;
using Cat.Localization;
using UnityEngine;


public class ResourceTrait : ParameterizableTraitDefinition
{
    public List<ResourceTrait> UpgradedTraits;

    [Header("Resource")]
    [Tooltip("If true, this is used internally and not shown to the player")]
    public bool internalOnly;


    public override TraitType TraitType => TraitType.Resource_Tag;

    public override GameDefinitionType AssignedToType => GameDefinitionType.ResourceType;

    /// <summary>
    /// The incoming value is discarded and the parameter returned, so tmpValue 8 with paramValue 3
    /// gives 3.
    /// </summary>
    public virtual float FilterOutputValue(float tmpValue, int paramValue)
        => paramValue;

    /// <summary>
    /// The icon reuses explainSprite.
    /// </summary>
    public override Sprite SpecificIcon => explainSprite;
}
