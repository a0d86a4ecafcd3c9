using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;

/// <summary>
/// Which creatures a selector or condition means: of some definitions, with some traits, with a
/// special state (or any special state of an alignment). An empty filter sets no condition.
/// </summary>
[Serializable]
public class CreatureSelectionFilters
{
    public CreatureDefinition[] definitions;
    public CreatureTrait[] traits;
    public CreatureSpecialStateDefinition withCSS;
    public Alignment onlyWithAnySS = Alignment.NONE;
    public bool includeDead;

    public bool MatchesFilters(Creature c)
    {
        if (c == null) return false;
        if (!includeDead && c.IsDead()) return false;

        if (definitions.HasElements() && !definitions.Contains(c.definition)) return false;

        if (traits.HasElements())
        {
            List<ParameterizedTrait> all = c.GetAllTraits();
            if (!traits.Any(t => t != null && all.Any(p => p != null && p.trait == t)))
                return false;
        }

        if (withCSS != null && !c.HasSpecialState(withCSS)) return false;
        if (onlyWithAnySS != Alignment.NONE && !c.HasAnySpecialState(onlyWithAnySS)) return false;

        return true;
    }

    public List<Creature> ApplyFilters(List<Creature> creatures)
    {
        if (creatures == null) return new List<Creature>();
        return creatures.FindAll(MatchesFilters);
    }

    public List<Creature> GetFromAll()
    {
        return ApplyFilters(Game.I.creaturesHandler.GetAllCreatures());
    }

    /// <summary>
    /// The filtered creatures in words: a definition, a trait, a special state, or any creature.
    /// </summary>
    public string GetPrettyName(bool forceNoColor = false)
    {
        if (definitions.HasElements() && definitions[0] != null)
            return definitions[0].GetPrettyName(forceNoColor);
        if (traits.HasElements() && traits[0] != null)
            return traits[0].GetPrettyName(forceNoColor);
        if (withCSS != null)
            return withCSS.GetPrettyName(forceNoColor);
        return LocalizationEngine.GetText("ui_creatures");
    }
}
