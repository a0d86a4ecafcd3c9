using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives resources to the village, or takes them, for each target hit (shown where the target
/// stands): a fixed value, a share of what the village has (percent), or a value per level of
/// threat. The resource comes from the filters; with tradingResources it is one of the
/// resources the village has now.
/// </summary>
public class ResourceAtPipoEffect : GameElementEventEffect
{
    public ResourceSelectionFilters resourceFilters = new ResourceSelectionFilters();
    public int value;
    public float percent;
    public bool threatBased;
    public bool removes;
    public bool tradingResources;

    public override EffectType EffectType => removes ? EffectType.ResourceRemove : EffectType.ResourceAdd;
    public override GameDefinitionType SelectionType => GameDefinitionType.ResourceType;

    /// <summary>
    /// The resources the effect can give or take now.
    /// </summary>
    public List<ResourceType> AvailableResTypes
    {
        get
        {
            List<ResourceType> types = resourceFilters.GetFromAll();
            if (tradingResources)
            {
                types = types.FindAll(t => Game.I.resourcesHandler.GetCurrentResourceValueForType(t) > 0);
            }
            return types;
        }
    }

    public override string[] TooltipParams
    {
        get { return new string[] { "", resourceFilters.GetPrettyName(value != 1) }; }
    }

    public override int GetEffectValueUI(bool showResult)
    {
        int v = percent > 0 ? Mathf.RoundToInt(percent * 100) : value;
        return removes ? -v : v;
    }

    /// <summary>
    /// The amount for one target, for a resource: the percent of what the village has, or the
    /// value (times the event's threat when threat based).
    /// </summary>
    public int AmountFor(ResourceType type)
    {
        int amount;
        if (percent > 0)
        {
            int current = Game.I.resourcesHandler.GetCurrentResourceValueForType(type);
            amount = Mathf.CeilToInt(current * percent);
        }
        else
        {
            amount = value;
        }

        if (threatBased)
        {
            EventLogic el = GetComponentInParent<EventLogic>();
            int threat = el != null && el.eventDefinition != null ? el.eventDefinition.CurrentThreatForParametric : 1;
            amount *= Mathf.Max(1, threat);
        }

        return amount;
    }

    public override bool Check(out string errorStr)
    {
        errorStr = "";
        if (!removes) return true;

        if (!AvailableResTypes.HasElements())
        {
            errorStr = "No resource to take";
            return false;
        }
        return true;
    }

    protected override IEnumerator PerformOn(GameElement target)
    {
        List<ResourceType> types = AvailableResTypes;
        if (!types.HasElements())
            yield break;

        ResourceType type = types.Count == 1 ? types[0] : RandomUtilities.ChooseOne(types);
        int amount = AmountFor(type);
        if (amount <= 0)
            yield break;

        if (removes)
        {
            int has = Game.I.resourcesHandler.GetCurrentResourceValueForType(type);
            amount = Mathf.Min(amount, has);
            if (amount > 0)
                Game.I.resourcesHandler.Remove(type, amount);
        }
        else
        {
            Game.I.resourcesHandler.Add(type, amount);
        }

        yield return null;
    }
}
