using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the parts that make up a villager (race, class, job, morph, VIP status). A part can
/// give the villager a skill for some buildings (set by SkilledInBuilding traits).
/// </summary>
public class SubPipDefinition : GameElementDefinition
{
    [Header("Villager part")]
    /// <summary>
    /// Buildings the villager is skilled in because of this part (null for none); set by traits.
    /// </summary>
    [System.NonSerialized]
    public BuildingSelectionFilters DynamicSkill;
    public int SkillLevel = 1;

    public override GameDefinitionType DefType => GameDefinitionType.PipDefinition;

    /// <summary>
    /// The basic food of villagers with this part; none by default.
    /// </summary>
    public virtual ResourceType DietBaseFood => null;

    public virtual bool HasHeadgearIcon => false;

    /// <summary>
    /// Only the skill traits shape the part itself; the other creature traits act on the villagers
    /// when they get them (eating traits flag the villagers' food, for example).
    /// </summary>
    public override void ApplyOwnTraits()
    {
        List<ParameterizedTrait> all = AllTraits.r;
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].trait is SkilledInBuilding_CreatureTrait)
            {
                all[i].trait.AddDynamicTo(this, all[i].ValueDyn);
            }
        }
    }

    /// <summary>
    /// The basic food, plus what the part's eating traits allow, minus what they forbid.
    /// </summary>
    public bool CanEat(ResourceType food)
    {
        if (food == null) return false;
        List<ResourceType> yesFood = new List<ResourceType>();
        List<ResourceType> noFood = new List<ResourceType>();
        if (DietBaseFood != null) yesFood.Add(DietBaseFood);
        List<ParameterizedTrait> all = AllTraits.r;
        for (int i = 0; i < all.Count; i++)
        {
            all[i].UpdateEating(yesFood, noFood);
        }
        return yesFood.Contains(food) && !noFood.Contains(food);
    }

    public bool IsSkilledIn(Building building)
    {
        return DynamicSkill != null && building != null && DynamicSkill.MatchesFilter(building, false, false);
    }
}
