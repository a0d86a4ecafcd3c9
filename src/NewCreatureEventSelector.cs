/*
 * Creature selectors. One spawns new creatures rather than choosing existing ones; the other picks
 * at random among all creatures through SelectNumberGeneric. The spawning selector starts from an
 * empty pool, reports selection as always available, and creates creatures only on a real
 * selection. Each spawn uses the fixed creatureDefinition or, when none is set, the species of a
 * random animal dwelling.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#region CreatureSelector
public class NewCreatureEventSelector : CreatureEventSelector
    {
        [Header("Position")]
        public SpawnPosition spawnPosition;
        public SpawnLevel spawnLevel;

        [Header("New")]
        public CreatureDefinition creatureDefinition;

        public bool randomAnimalWithSpace => ObjectUtils.IsNull(creatureDefinition);

        public override bool CheckSelectionAvailable()
        {
            return true;
        }

        protected override List<Creature> GetInitialConditionTargets()
        {
            return new List<Creature>();
        }

        protected override List<Creature> SelectInternal(bool checkOnly)
        {
            List<Creature> targets = new List<Creature>();

            // A check spawns nothing and returns an empty list, so checkOnly calls have no side
            // effects here.
            if (checkOnly)
                return targets;

            // ActualSelectionN(SelectionThreat) sets the spawn count and sits in the loop
            // condition, so it is evaluated on each pass.
            for (int i = 0; i < ActualSelectionN(SelectionThreat); i++)
            {
                CreatureDefinition definition = creatureDefinition;
                if (randomAnimalWithSpace)
                {
                    var availableDwellings = Game.I.buildingsHandler.GetAnimalDwellings(true);
                    // The randomly chosen definition is kept for this spawn only, so
                    // randomAnimalWithSpace stays true and later spawns draw a new
                    // species.
                    definition = RandomUtilities.ChooseOne(availableDwellings).definition.spawnedCreatureDefinition;
                }

                // Each spawned creature is added to the result, so the caller receives the new
                // creatures as targets.
                Creature c = Game.I.creaturesHandler.SpawnCreature(definition, spawnPosition, spawnLevel, false);
                targets.Add(c);
            }

            return targets;
        }
        
        public override string GetFiltersText(bool plural = false)
        {
            // plural is not used; the result starts with a space before the filters' name.
            return " " + creatureSelectionFilters.GetPrettyName();
        }
    }
#endregion

#region RandomSelectionCreatureSelector
    public class RandomCreatureEventSelector : CreatureEventSelector
    {
        protected override List<Creature> GetInitialConditionTargets()
        {
            return Game.I.creaturesHandler.GetAllCreatures().ToList();
        }

        protected override List<Creature> SelectInternal(bool checkOnly)
        {
            // The pool is every creature, narrowed by GetPossibleTargets and then count-limited by
            // SelectNumberGeneric.
            return EventSelectorHelper.SelectNumberGeneric(GetPossibleTargets(), this);
        }
    }
#endregion
