/*
 * A resource trait that marks a tag: resources carrying it take genericResourceValue, reported
 * truncated as Value. Its pretty name comes from RelatedTagResource when one is set.
 */
using UnityEngine;
using Cat.Localization;


public class ResourceTagTrait : ResourceTrait
{
    // used to make the pretty name
    public ResourceType RelatedTagResource;

    [Tooltip("Resources with this tag have this value.")]
    public float genericResourceValue = 1;

    public override TraitType TraitType => TraitType.Resource_Tag;
    /// <summary>
    /// The value is truncated, so 2.7 reports 2.
    /// </summary>
    public override int Value { get { return (int)genericResourceValue; } }

    public override string CreatePrettyName()
    {
        if(RelatedTagResource != null)
        {
            // Without a related resource, the base naming is used.
            return RelatedTagResource.GetPrettyName(true);
        }
        return base.CreatePrettyName();
    }
}
