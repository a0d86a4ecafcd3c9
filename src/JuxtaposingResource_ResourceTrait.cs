/*
 * A resource trait that registers a juxtaposition from FromType to ToType with the resources
 * handler when applied. Its effect text key depends on Mode and is filled with both type names.
 */
using Cat.Localization;
using UnityEngine;

public class JuxtaposingResource_ResourceTrait : ResourceTrait
{
    public override string EffectName => "any_Juxtapose_"+Mode.ToString();
    public JuxtaposeMode Mode;

    public ResourceType FromType;
    public ResourceType ToType;

    /// <summary>
    /// Placeholder 0 is FromType's name and placeholder 1 is ToType's name. This replaces the base
    /// condition-name placeholder.
    /// </summary>
    public override string[] GetCustomLocParameters(int[] pars)
    {
        return new string[]{ FromType.GetPrettyName(false),
                             ToType.GetPrettyName(false) };
    }

    public override void AddDynamicTo(GameElementDefinition ged,int dynParam0)
    {
        // Registration happens before the base addition runs.
        Game.I.resourcesHandler.SetJuxtaposing(FromType, ToType);

        base.AddDynamicTo(ged, dynParam0);
    }
}
