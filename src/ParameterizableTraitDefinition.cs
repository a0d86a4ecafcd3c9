/*
 * Base for traits driven by an int parameter array whose slots are read by position. Index 0 is
 * the level, 1 and 2 are a target definition's type and id, 3 and 4 are a condition definition's
 * type and id, and 5 is a label id. Each accessor checks the array length first and falls back to
 * 1, false or null when slots are missing. FulfillsCondition defers to the VillageCondition, and
 * subclasses that turn on ShouldExecuteActions supply a coroutine through ExecuteActions. A static
 * helper picks a random target definition of a requested type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;


public class ParameterizableTraitDefinition : TraitDefinition
{
    public GameDefinitionType TargetDefType;
    public GameDefinitionType ConditionDefType;
    public VillageCondition Condition;

    public bool FulfillsCondition(ParameterizedTrait ptr,
                                  IGameplayElement target)
        => Condition.FulfillsCondition(ptr, target);

    /// <summary>
    /// A missing level defaults to 1: an empty array gives 1, and {3, ...} gives 3.
    /// </summary>
    public int Level(int[] pars)
    {
        if(pars.Length<1)
        {
            return 1;
        }
        return pars[0];
    }

    /// <summary>
    /// This needs at least three slots with both type and id nonzero, so {1, 0, 7} has no target.
    /// </summary>
    public bool HasTargetDefRef(int[] pars)
    {
        if(pars.Length <= 2)
        {
            return false;
        }
        return (pars[1] != 0) && (pars[2] != 0);
    }

    /// <summary>
    /// Unlike HasTargetDefRef, zero slots still produce a reference; only an array shorter than
    /// three yields null.
    /// </summary>
    public GameDefRef TargetDefRef(int[] pars)
    {
        if(pars.Length <= 2)
        {
            return null;
        }
        return new GameDefRef(pars[1], pars[2]);
    }

    /// <summary>
    /// This needs five slots, so {2, 1, 4} yields null.
    /// </summary>
    public GameDefRef ConditionDefRef(int[] pars)
    {
        if(pars.Length < 5)
        {
            return null;
        }
        return new GameDefRef(pars[3], pars[4]);
    }

    public LabelDefinition RelatedLabelDef(int[] pars)
    {
        if(pars.Length < 6)
        {
            return null;
        }

        // Only the id comes from the array; the type is fixed to label.
        GameDefRef labelRef = new GameDefRef(GameDefinitionType.LabelDefinition, pars[5]);

        if(labelRef.GED == null)
        {
            Debug.LogError("ERROR - could not get any label definition with id "
                            + labelRef.ID);
            return null;
        }

        return labelRef.GED as LabelDefinition;
    }

    /// <summary>
    /// The base placeholder is the condition's display name, and subclasses may replace the whole
    /// array.
    /// </summary>
    public override string[] GetCustomLocParameters(int[] pars)
    {
        return new string[]{ Condition.GetPrettyName(false) };
    }

    
    /// <summary>
    /// Chooses a random definition of defType as a trait target. ged stays null when chosenTrait is
    /// not parameterizable, or when the type is terrain or has no case.
    /// </summary>
    public static void DefineParameterizableTraitTarget(TraitDefinition chosenTrait,
                                                        GameDefinitionType defType,
                                                        out GameElementDefinition ged)
    {
        ged = null;

        if(chosenTrait is ParameterizableTraitDefinition == false)
        {
            return;
        }

        switch(defType)
        {
            case GameDefinitionType.BuildingDefinition:        
                ged = RandomUtilities.ChooseOne(
                    Game.I.buildingsHandler.GetAllUnlockedDefinitions(), true);
                return;
            case GameDefinitionType.CreatureDefinition:
                // Only animal creature definitions are candidates.
                ged = RandomUtilities.ChooseOne(
                    Game.I.creaturesHandler.GetAllDefinitions()
                                           .Where(x=>x.isAnimal), true);
                return;
            case GameDefinitionType.ResourceType:
                ged = RandomUtilities.ChooseOne(
                    Game.I.resourcesHandler.GetAllResourceTypes(), true);
                return;
            case GameDefinitionType.EventDefinition:
                // Candidates are event traits flagged as weather tags; every other trait is
                // filtered out.
                ged = RandomUtilities.ChooseOne(
                    Game.I.traitsHandler.GetAllTraits_NoAlloc().Where(
                    x=> {
                        EventTrait et = x as EventTrait;

                        return et != null ? et.IsWeatherTag : false;
                    }
                ), true);
                return;
            case GameDefinitionType.BSSDefinition:
                ged = RandomUtilities.ChooseOne(
                    Game.I.specialStatesHandler.GetAllBSSDefinitions(), true);
                return;
            case GameDefinitionType.CSSDefinition:
                ged = RandomUtilities.ChooseOne(
                    Game.I.specialStatesHandler.GetAllCSSDefinitions(), true);
                return;
            case GameDefinitionType.LabelDefinition:
                // Picks a random label trait and returns its LabelDef rather than the trait
                // itself.
                ged = ((RandomUtilities.ChooseOne(
                    Game.I.traitsHandler.GetAllTraits_NoAlloc()
                        .Where(x=>x is LabelTraitDefinition), true)
                    ) as LabelTraitDefinition).LabelDef;
                return;
            case GameDefinitionType.TerrainDefinition:
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// False by default. Overriders also override ExecuteActions, which here ends at once.
    /// </summary>
    public virtual bool ShouldExecuteActions => false;

    public virtual IEnumerator ExecuteActions(Pipo ownerPip,
                                              ParameterizedTrait ptr)
    {
        yield break;
    }
}
