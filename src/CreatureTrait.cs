using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the traits of creatures and villagers (races, labels given by events...). The creature
/// asks its traits how they change its eating, its work, its special states and the events it
/// attracts; the members below answer "no change" unless a subclass overrides them.
/// </summary>
public class CreatureTrait : ParameterizableTraitDefinition
{
    public override TraitType TraitType => TraitType.Creature_Trait;

    /// <summary>
    /// Adds the foods the trait allows to yesFood and the ones it forbids to noFood.
    /// </summary>
    public virtual void UpdateEating(List<ResourceType> yesFood, List<ResourceType> noFood, int[] parameters)
    {
    }

    /// <summary>
    /// Change of the duration (or strength) of a special state of the creature; 0 by default.
    /// </summary>
    public virtual int SSModifier(CreatureSpecialStateDefinition ssDef, int dynValue)
    {
        return 0;
    }

    public virtual bool CannotBeCuredFromSS(CreatureSpecialStateDefinition ssDef, int[] parameters)
    {
        return false;
    }

    /// <summary>
    /// The creature may work in b even though it normally could not.
    /// </summary>
    public virtual bool BonusCanWorkIn(Building b)
    {
        return false;
    }

    /// <summary>
    /// The creature may not work in b even though it normally could.
    /// </summary>
    public virtual bool BonusCannotWorkIn(Building b)
    {
        return false;
    }
}
