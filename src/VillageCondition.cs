/*
 * A serializable condition checked village-wide before a parameterized trait takes effect. In
 * game-definition mode, the trait's parameters 3 and 4 name a definition, and the check asks
 * whether the village holds a building of it, a building outputting that resource, a creature of
 * it, a creature carrying a trait with that id, or an active prediction with that event trait. For
 * special states, the check asks whether the target creature has it instead. Otherwise building or
 * creature filters are matched against all current buildings or creatures, and with nothing set
 * the condition passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cat.Localization;

[Serializable]
public class VillageCondition
{
    // if the condition must be based on game definitions
    public bool UseGameDefs;


    public bool UseBuilding;
    public BuildingSelectionFilters BuildingFilters;

    public bool UseCreature;
    public CreatureSelectionFilters CreatureFilters;

    /// <summary>
    /// IsSet ignores UseGameDefs, so a definition-based condition still reports unset to callers
    /// such as effect-text selection.
    /// </summary>
    public bool IsSet { get { return UseBuilding || UseCreature; } }


    /// <summary>
    /// Returns true as soon as one match exists; matches are never counted.
    /// </summary>
    public bool FulfillsCondition(ParameterizedTrait ptr,
                                  IGameplayElement target)
    {
        if(UseGameDefs)
        {
            // ptr.trait must be a ParameterizableTraitDefinition for its condition slots to be
            // read.
            GameDefRef condRef
                = (ptr.trait as ParameterizableTraitDefinition).
                                    ConditionDefRef(ptr.parameters);
            
            // Missing or all-zero condition slots mean there is no condition, so the check passes.
            if(condRef == null || (condRef.Type == 0 && condRef.ID == 0))
            {
                return true;
            }

            // Types without a case, such as terrain, fall through to false.
            switch(condRef.Type)
            {
                case GameDefinitionType.BuildingDefinition:
                    for(int i = 0; i < Game.I.buildingsHandler.currentBuildings.Count; ++i)
                    {
                        Building b=Game.I.buildingsHandler.currentBuildings[i];
                        if(b.definition.ID == condRef.ID)
                        {
                            return true;
                        }
                    }
                    return false;
                // Only the buildings' declared output resources are checked.
                case GameDefinitionType.ResourceType:
                    for(int i = 0; i < Game.I.buildingsHandler.currentBuildings.Count; ++i)
                    {
                        Building b=Game.I.buildingsHandler.currentBuildings[i];
                        for(int j = 0; j < b.outputResources.Length; ++j)
                        {
                            if(b.outputResources[j].type.ID == condRef.ID)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                case GameDefinitionType.CreatureDefinition:
                    List<Creature> cs = Game.I.creaturesHandler.GetAllCreatures();
                    for( int i = 0; i <cs.Count; ++i)
                    {
                        Creature c = cs[i];
                        if(c.definition.ID == condRef.ID)
                        {
                            return true;
                        }
                    }
                    return false;
                case GameDefinitionType.CSSDefinition:
                    // Unlike the other cases, this one depends on target, which must be a
                    // Creature.
                    Creature targetCreature = target as Creature;
                    return targetCreature.HasSpecialState(condRef.GED
                                                as CreatureSpecialStateDefinition);
                case GameDefinitionType.LabelDefinition:
                    List<Creature> allCreatures
                        = Game.I.creaturesHandler.GetAllCreatures();
                    for( int i = 0; i <allCreatures.Count; ++i)
                    {
                        Creature c = allCreatures[i];
                        List<ParameterizedTrait> ptrCs = c.GetAllTraits();
                        for(int j=0; j<ptrCs.Count; ++j)
                        {
                            ParameterizedTrait ptrC = ptrCs[j];
                            // Only ids are compared; the trait definition's type is not checked
                            // against label.
                            if(ptrC.GDef.ID == condRef.ID)
                            {
                                return true;
                            }
                        }
                    }
                    return false;
                case GameDefinitionType.EventDefinition:
                    // Only predictions in the active list count.
                    List<EventPrediction> preds
                        = Game.I.eventController.activePredictionsList;
                    for(int i=0; i<preds.Count; i++)
                    {
                        EventPrediction pred = preds[i];
                        EventTrait et = condRef.GED as EventTrait;
                        if(pred.Event.HasTrait(et))
                        {
                            return true;
                        }
                    }
                    return false;
            }
            return false;
        }

        // UseBuilding takes priority over UseCreature when both are set.
        if(UseBuilding)
        {
            for(int i = 0; i < Game.I.buildingsHandler.currentBuildings.Count; ++i)
            {
                Building b = Game.I.buildingsHandler.currentBuildings[i];
                if(BuildingFilters.MatchesFilter(b, false, false))
                {
                    return true;
                }
            }
            return false;
        }
        else if(UseCreature)
        {
            List<Creature> cs = Game.I.creaturesHandler.GetAllCreatures();
            for(int i = 0; i <cs.Count; ++i)
            {
                Creature c = cs[i];
                if(CreatureFilters.MatchesFilters(c))
                {
                    return true;
                }
            }
            return false;
        }
        // With neither filter set, the condition always holds.
        return true;
    }

    /// <summary>
    /// Uses the same priority as FulfillsCondition. Game-definition conditions without filters get
    /// the fixed NO CONDITION text.
    /// </summary>
    public string GetPrettyName(bool forceNoColor = false)
    {
        if(UseBuilding)
        {
            return BuildingFilters.GetPrettyName(forceNoColor, false, false);
        }
        else if(UseCreature)
        {
            return CreatureFilters.GetPrettyName(forceNoColor);
        }
        return "NO CONDITION";
    }
}
