/*
 * Adjusts a building's resource values, or its event odds, from conditions around it: neighbouring
 * buildings, neighbouring terrain, active continuous events, a scale's raw value and the current
 * season. Each class overrides BuildingTrait members. The resource-changing ones compute a matches
 * flag in GetOutputResourcesValue, usually apply inverted to it, and then turn it into a new value
 * through a switch on effectChoice, reporting the flag through the out parameter. The
 * neighbour-based traits collect cells through Game.I.grid.GetNeighboursForTraits with
 * conditionGridType and test each cell with MatchesCondition or MatchesOuterCondition. The
 * feedback and balance properties report bonus ranges from the same fields, and EffectName builds
 * a key from effectChoice, conditionChoice, inverted and percent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cat;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;


    /// <summary>
    /// Matches neighbouring buildings that pass buildingFilters, or neighbours whose terrain
    /// carries considerAlsoTerrainTrait. The discountsInputs flag decides which side the neighbour
    /// test changes: with it set, only GetInputResourcesValue alters values, and without it only
    /// GetOutputResourcesValue does.
    /// </summary>
    public class AffinityBuilding_BuildingTrait : BuildingTrait
    {
        /// <summary>
        /// Exposed as Value. GetInputResourcesValue passes it to ComputeValue as the parameter,
        /// while the output path uses the caller's parameter instead, so the bonus applied to
        /// outputs need not equal this field.
        /// </summary>
        public int bonus = 1;
        /// <summary>
        /// ComputeValue applies this after inversion. Any value above 1 turns the result into a
        /// miss when fewer neighbours match, even for an inverted trait.
        /// </summary>
        public int nRequiredForBonus = 1;
        /// <summary>
        /// When set, MatchesCondition logs why each neighbour passed or failed, prefixed with the
        /// trait's name.
        /// </summary>
        public bool DEBUG_MATCHING = false;
        public BuildingSelectionFilters buildingFilters;
        /// <summary>
        /// Lets any building that survives the ruined, abandoned, unreachable and CountsForTraits
        /// checks match, skipping buildingFilters and the Raw resource check.
        /// </summary>
        public bool considerAnyBuilding;
        /// <summary>
        /// When set, a neighbour whose terrain has this trait matches at once, even with no
        /// building on it, before the null and building checks run.
        /// </summary>
        public TerrainTrait considerAlsoTerrainTrait;
        /// <summary>
        /// Decides how ComputeValue combines neighbour results. AllMustMatch and Raw need every
        /// neighbour to match and AtLeastOne needs one. Raw also adds the output-resource check in
        /// MatchesCondition and changes TargetName.
        /// </summary>
        public AffinityConditionChoice conditionChoice;
        public string customEffectName;
        /// <summary>
        /// In ComputeValue, only SingleBonus reads this: it multiplies value by 1 + parameter * 0.5
        /// instead of adding the parameter. It also changes CustomShownValue and adds the "_mult"
        /// suffix to EffectName.
        /// </summary>
        public bool percent;
        public AffinityEffectChoice effectChoice;

        /// <summary>
        /// Moves the neighbour effect from outputs to inputs. It also forces the "discount"
        /// EffectName unless customEffectName is set.
        /// </summary>
        public bool discountsInputs;

        public override bool IsLeveled
        {
            get
            {
                return IsType_RawBonus();
            }
        }

        public override int NRequiredForMatching
        {
            get { return nRequiredForBonus; }
        }

        public override int Value
        {
            get
            {
                return bonus;
            }
        }

        public override bool UseSpecialPercentValue
        {
            get
            {
                return percent;
            }
        }

        public override float CustomShownValue
        {
            get
            {
                if (percent)
                {
                    // For example, bonus 2 gives 1 + 2 * 50 / 100 = 2.0 and bonus 1 gives 1.5.
                    // This is the same factor ComputeValue uses for a percent SingleBonus.
                    return 1f + bonus * 50f / 100f;
                }

                return bonus;
            }
        }

        public override bool Multiplies
        {
            get
            {
                // Only MultiBonus scales with the number of matching neighbours, so it alone
                // reports that it multiplies.
                return effectChoice == AffinityEffectChoice.MultiBonus;
            }
        }

        public override bool ShowCrossOnTarget { get { return showCross; } }

        public override bool ChangesOutputValues
        {
            get { return true; }
        }
        public override int ChangesOutputValuesWithX
        {
            get
            {
                // Only the AtLeastOne and MultiBonus pair reports a per-neighbour amount; every
                // other setup returns 0.
                if (!IsType_BonusEach()) return 0;
                return bonus;
            }
        }

        public override bool AffectsTerrainSelection { get { return true; } }

        public int MaxTilesForBonuses
        {
            get
            {
                // The number of relative directions in the selection grid for conditionGridType.
                // The maximum properties below multiply it by the bonus to get the largest
                // MultiBonus total.
                return Grid.SelectionGridType(conditionGridType).relativeDirections.Count();
            }
        }

        public override int MaxOutputBonusForFeedback
        {
            get
            {
                // None contributes nothing, and ParametricBonus defers to the global limits in
                // GConfig.
                if (effectChoice == AffinityEffectChoice.None)
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.ParametricBonus)
                {
                    return GConfig.I.maxParametricBonus;
                }

                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    // This assumes every grid direction matches. For example, 6 directions with
                    // Value 2 give a feedback maximum of 12.
                    return MaxTilesForBonuses*Value;
                }

                return Value;
            }
        }
        public override int MinOutputBonusForFeedback
        {
            get
            {
                if (effectChoice == AffinityEffectChoice.None)
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.ParametricBonus)
                {
                    return GConfig.I.minParametricBonus;
                }

                // Only ParametricBonus has a non-zero minimum; every other choice reports 0.
                return 0;
            }
        }
        /// <summary>
        /// Differs from the feedback maximum in two ways: ParametricBonus adds nothing here, and
        /// MultiBonus is clamped at zero, so a negative bonus times the tile count gives 0 instead
        /// of a negative figure.
        /// </summary>
        public override int MaxOutputBonusForBalance
        {
            get
            {
                if (effectChoice == AffinityEffectChoice.None)
                {
                    return 0;
                }


                if (effectChoice == AffinityEffectChoice.ParametricBonus)
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    return Mathf.Max(0, MaxTilesForBonuses*Value);
                }

                return Value;
            }
        }

        public override bool ShowWrongTiles
        {
            get { return conditionChoice == AffinityConditionChoice.AllMustMatch; }
        }
        public override bool VisualizedOnTerrain
        {
            get { return true; }
        }
        public override bool VisualizedWhenNeutral
        {
            get
            {
                // Only the two FullOrZero requirement forms, all neighbours or at least one, stay
                // visible when the tile is neutral.
                return IsType_RequiresAll() || IsType_RequiresOne();
            }
        }
        public override bool RequiredForAnyOutputAtAll_CheckBuildable
        {
            get
            {
                // FullOrZero can zero the whole output, so only that choice marks the trait as
                // required when buildability is checked.
                return effectChoice == AffinityEffectChoice.FullOrZero;
            }
        }

        /// <summary>
        /// With discountsInputs set, runs the neighbour test on the building's terrain with bonus
        /// as the parameter. The matched flag is discarded because this override has no out
        /// parameter.
        /// </summary>
        public override float GetInputResourcesValue(float value, BuildingDefinition buildingDefinition, MapTerrain terrain)
        {
            if (!discountsInputs) return value;

            bool dummy;
            return ComputeValue(value, terrain, out dummy, Value);
        }

        public override float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition, MapTerrain buildTerrain, out bool matched, int parameter, int[] parameters)
        {
            // Set to true first so that the early return for input-discounting traits reports a
            // match. Otherwise ComputeValue overwrites it with the real result.
            matched = true;
            if (discountsInputs) return value;

            return ComputeValue(value, buildTerrain, out matched, parameter);
        }

        /// <summary>
        /// Shared by the input and output paths. It counts matching neighbours, folds the count
        /// through conditionChoice, inversion and nRequiredForBonus, applies effectChoice to value,
        /// and clamps the result at zero. terrain must not be null, because its cell is read
        /// directly.
        /// </summary>
        private float ComputeValue(float value, MapTerrain terrain, out bool matched, int parameter)
        {
            List<Cell> otherCells = Game.I.grid.GetNeighboursForTraits(terrain.cell, conditionGridType);

            int matchedNeighbours = 0;
            bool matchedAll = true;

            for (var i = 0; i < otherCells.Count; i++)
            {
                var cell = otherCells[i];
                MapTerrain otherTerrain = Game.I.mapController.GetTerrain(cell);
                if (MatchesCondition(otherTerrain))
                {
                    // When the first onlyProducingDef entry is a creature that is not a pip and
                    // the neighbour is a dwelling, the match counts as that dwelling's NDwellers
                    // instead of 1. For example, a dwelling with 3 dwellers adds 3, which triples
                    // a MultiBonus and can meet nRequiredForBonus on its own.
                    if (buildingFilters.onlyProducingDef.HasElements() && buildingFilters.onlyProducingDef[0].IsCreature && !buildingFilters.onlyProducingDef[0].IsPip && otherTerrain != null && otherTerrain.HasBuilding() && otherTerrain.Building is BuildingDwelling)
                    {
                        matchedNeighbours += ((BuildingDwelling)otherTerrain.Building).NDwellers;
                    }
                    else
                    {
                        matchedNeighbours += 1;
                    }
                }
                else
                {
                    // One failing neighbour clears matchedAll but leaves the count as it is, so
                    // AtLeastOne can still succeed.
                    matchedAll = false;
                }
            }

            bool matches = false;
            // A conditionChoice not listed here leaves matches false.
            switch (conditionChoice)
            {
                case AffinityConditionChoice.AllMustMatch:
                    matches = matchedAll;
                    break;
                case AffinityConditionChoice.AtLeastOne:
                    matches = matchedNeighbours > 0;
                    break;
                case AffinityConditionChoice.Raw:
                    matches = matchedAll;
                    break;
            }

            // Inversion runs before the count threshold below. For example, an inverted trait with
            // nRequiredForBonus 2 and one matching neighbour becomes true here and is then forced
            // back to false.
            if (inverted)
            {
                matches = !matches;
            }

            if (nRequiredForBonus > 1)
            {
                // For example, nRequiredForBonus 3 with only 2 matching neighbours forces a miss
                // even under AtLeastOne.
                if (matchedNeighbours < nRequiredForBonus)
                {
                    matches = false;
                }
            }

            float ret = 0;
            // Effect choices without a case here, such as SingleMalus or ParametricBonus, leave
            // ret at 0.
            switch (effectChoice)
            {
                case AffinityEffectChoice.FullOrZero:
                    if (matches)
                    {
                        ret = value;
                    }
                    else
                    {
                        ret = 0;
                    }
                    break;
                case AffinityEffectChoice.SingleBonus:
                    if (matches)
                    {
                        if (percent)
                        {
                            // For example, value 10 with parameter 2 gives 10 * (1 + 1.0) = 20,
                            // and parameter 1 gives 15.
                            ret = value * (1f + parameter * 50f / 100f);
                        }
                        else
                        {
                            ret = value + parameter;
                        }
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
                case AffinityEffectChoice.MultiBonus:
                    if (matches)
                    {
                        // The bonus scales with the matched count: value 4, parameter 1 and 3
                        // matching neighbours give 7. A dwelling's dwellers counted above raise
                        // matchedNeighbours here as well.
                        ret = value + parameter*matchedNeighbours;
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
            }

            matched = matches;

            // Negative results from a negative parameter are clamped to zero. matched was already
            // recorded, so the clamp does not change it.
            if (ret < 0)
            {
                ret = 0;
            }

            return ret;
        }

        protected override bool MatchesOuterCondition(MapOuterTerrain terrain)
        {
            // ComputeValue looks up every neighbour through GetTerrain and does not call this, so
            // outer cells have no path to a building match.
            return false;
        }
        /// <summary>
        /// Decides whether one neighbour tile counts. The cheat setting or considerAlsoTerrainTrait
        /// can pass it early. After that, the tile is rejected if it has no building, or its
        /// building is ruined, abandoned, unreachable or does not count for traits. Only then are
        /// the filters checked.
        /// </summary>
        protected override bool MatchesCondition(MapTerrain terrain)
        {
            if (TConfig.I.CheatTraitsFulfilled)
            {
                // With the cheat on, an inverted trait reports no match per tile, so that once
                // ComputeValue inverts the combined result the trait ends up fulfilled.
                if (inverted)
                {
                    return false;
                }

                return true;
            }

            if (considerAlsoTerrainTrait.NotNull() && terrain != null && terrain.HasTrait(considerAlsoTerrainTrait))
            {
                return true;
            }

            if (terrain == null)
            {
                Debug.LogError("ERROR: Checking inside NULL terrain.");
                return false;
            }

            if (!terrain.HasNonTaskBuilding())
            {
                if (DEBUG_MATCHING) Debug.Log(name + " NOT MATCHED: No building");
                return false;
            }

            if (terrain.ActualBuilding.IsRuined)
            {
                // A ruined building still counts when its definition carries the crop trait.
                if (!terrain.ActualBuilding.definition.HasTrait(Game.I.traitsHandler.CropTrait))
                {
                    if (DEBUG_MATCHING) Debug.Log(name + " NOT MATCHED: Ruined");
                    return false;
                }
            }

            if (!GConfig.I.AbandonedBuildingsCountForTraits)
            {
                if (terrain.ActualBuilding.IsAbandonedOrOffSeason)
                {
                    // The only exception is a pip dwelling while the game is loading, which still
                    // counts when abandoned or off season.
                    if (!(Game.I.IsCurrentlyLoading && terrain.ActualBuilding.definition.IsPipDwelling()))
                    {
                        if (DEBUG_MATCHING) Debug.Log(name + " NOT MATCHED: Abandoned");
                        return false;
                    }
                }
            }

            if (!GConfig.I.UnreachableBuildingsCountForTraits)
            {
                if (terrain.ActualBuilding.IsUnreachable)
                {
                    if (DEBUG_MATCHING) Debug.Log(name + " NOT MATCHED: Unreachable");
                    return false;
                }
            }

            if (!terrain.ActualBuilding.CountsForTraits)
            {
                if (DEBUG_MATCHING) Debug.Log(name + " NOT MATCHED: no CountsForTraits");
                return false;
            }

            // This shortcut comes after the exclusion checks, so an excluded building cannot match
            // through it.
            if (considerAnyBuilding)
            {
                if (terrain.HasNonTaskBuilding())
                {
                    if (DEBUG_MATCHING) Debug.Log(name + " MATCHED: Considers any building");
                    return true;
                }
            }

            if (!buildingFilters.MatchesFilter(terrain.ActualBuilding, true, true))
            {
                if (DEBUG_MATCHING) Debug.Log(name + " NOT MATCHED: Filters");
                return false;
            }

            if (IsType_RawBonus())
            {
                // Raw traits also require the neighbour's outputResources to match the filter's
                // resources.
                if (!buildingFilters.MatchesResources(terrain.ActualBuilding.outputResources))
                {
                    if (DEBUG_MATCHING) Debug.Log(name + " MATCHED: Resources not matching");
                    return false;
                }
            }

            if (DEBUG_MATCHING) Debug.Log(name + " MATCHED: All is fine");

            return true;
        }

        /// <summary>
        /// Builds the effect key. A non-empty customEffectName wins outright, and discountsInputs
        /// gives "discount". Otherwise the key comes from effectChoice, conditionChoice and
        /// inverted, then takes "_prod" and "_mult" suffixes. For example, SingleBonus with
        /// AtLeastOne, percent on and no production filter gives "building_powered_mult".
        /// </summary>
        public override string EffectName
        {
            get {
                if (string.IsNullOrEmpty(customEffectName) == false)
                {
                    return customEffectName;
                }

                if (discountsInputs)
                {
                    return "discount";
                }

                string t = "";


                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    t = "building_multipowered";
                    if (inverted)
                    {
                        t = "building_multiinhibited";
                    }
                }
                else
                {
                    if (effectChoice == AffinityEffectChoice.SingleBonus)
                    {
                        if (conditionChoice == AffinityConditionChoice.AllMustMatch)
                        {
                            t = "full";
                        }
                        else if (conditionChoice == AffinityConditionChoice.AtLeastOne)
                        {
                            t = "building_powered";
                        }
                        else if (conditionChoice == AffinityConditionChoice.Raw)
                        {
                            t = "raw";
                        }
                    }
                    else if(effectChoice == AffinityEffectChoice.SingleMalus)
                    {
                        t = "inhibited";
                    }
                    else if(effectChoice == AffinityEffectChoice.FullOrZero)
                    {
                        if (conditionChoice == AffinityConditionChoice.AllMustMatch)
                        {
                            t = "building_onlyneeder";
                        }
                        else if (conditionChoice == AffinityConditionChoice.AtLeastOne)
                        {
                            t = "building_needer";
                            if (inverted)
                            {
                                t = "building_hater";
                            }
                        }
                    }


                }

                // Because && binds tighter than ||, this reads as (not ProducesPips and
                // onlyProducingDef has elements) or onlyProducingTrait has elements. A trait
                // filter therefore adds "_prod" whatever ProducesPips says.
                if (!buildingFilters.ProducesPips && buildingFilters.onlyProducingDef.HasElements() || buildingFilters.onlyProducingTrait.HasElements())
                {
                    t += "_prod";
                }
                if (percent)
                {
                    t += "_mult";
                }

                return t;
            }
        }

        /// <summary>
        /// Raw traits name the resource the filter produces; all others name the building filter
        /// itself.
        /// </summary>
        protected override string TargetName(int[] pars)
        {
            if (IsType_RawBonus())
            {
                return buildingFilters.ProducedResPrettyName;
            }

            return buildingFilters.GetPrettyName(false, false, false);
        }


        /// <summary>
        /// Shortcuts for the condition and effect pairs tested above. IsType_RawBonus ignores
        /// effectChoice, and IsType_RequiresZero is the inverted form of IsType_RequiresOne.
        /// </summary>
        public bool IsType_Full() { return conditionChoice == AffinityConditionChoice.AllMustMatch && effectChoice == AffinityEffectChoice.SingleBonus; }
        public bool IsType_RequiresOne() { return conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.FullOrZero; }
        public bool IsType_RequiresAll() { return conditionChoice == AffinityConditionChoice.AllMustMatch && effectChoice == AffinityEffectChoice.FullOrZero; }
        public bool IsType_BonusOne() { return conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.SingleBonus; }
        public bool IsType_BonusEach() { return conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.MultiBonus; }
        public bool IsType_Discount() { return discountsInputs; }
        public bool IsType_RawBonus() { return conditionChoice == AffinityConditionChoice.Raw; }
        public bool IsType_RequiresZero() { return inverted && conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.FullOrZero; }
        public bool IsType_BonusHug() { return customEffectName == "bonushug"; }
    }

    /// <summary>
    /// Fulfilled while an event carrying the resolved event trait is among the active continuous
    /// events. It changes output values only and involves no grid or neighbour check.
    /// </summary>
    public class AffinityEvent_BuildingTrait : BuildingTrait
    {
        public int bonus = 1;
        public EventTrait eventTrait;
        public bool onlyForProductionBuildings;

        /// <summary>
        /// A target definition reference in the parameters overrides the configured eventTrait. If
        /// that definition's GED is not an EventTrait, the as-cast yields null.
        /// </summary>
        private EventTrait ActualEventTrait(int[] parameters)
        {
            EventTrait t = eventTrait;
            if (HasTargetDefRef(parameters))
            {
                t = TargetDefRef(parameters).GED as EventTrait;
            }

            return t;
        }

        /// <summary>
        /// Read from global configuration on every access, so all instances of this class share one
        /// additive-or-multiplicative mode.
        /// </summary>
        public static bool percent
        {
            get
            {
                return GConfig.I.bonusesAreMultipliers;
            }
        }
        public AffinityEffectChoice effectChoice;
        public override bool ShowCrossOnTarget { get { return showCross; } }


        public override bool UseSpecialPercentValue
        {
            get
            {
                return percent;
            }
        }
        public override float ValuePerUnit
        {
            get { return 0.5f; }
        }
        /// <summary>
        /// Each bonus unit is worth half a multiplier step: bonus 2 shows as 1 + 2 * 0.5 = 2.0.
        /// </summary>
        public override float CustomShownValue
        {
            get
            {
                if (percent)
                {
                    return 1 + bonus * ValuePerUnit;
                }

                return bonus;
            }
        }
        public override int Value
        {
            get
            {
                return bonus;
            }
        }

        public override bool VisualizedOnTerrain
        {
            get
            {
                return false;
            }
        }
        public override bool ChangesOutputValues { get { return true; } }

        public override int MaxOutputBonusForFeedback
        {
            get
            {
                return bonus;
            }
        }
        public override int MaxOutputBonusForBalance
        {
            get
            {
                return bonus;
            }
        }

        public override Sprite Sprite2(int[] pars)
        {
            return ActualEventTrait(pars).SpecificIcon;
        }

        /// <summary>
        /// Queries the event controller once with the resolved trait. The production-building
        /// restriction is folded into matched before any effect is applied.
        /// </summary>
        public override float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition, MapTerrain buildTerrain, out bool matched, int parameter, int[] parameters)
        {
            bool matches = Game.I.eventController.TraitIsInActiveContinuousEvents(ActualEventTrait(parameters));

            matched = matches;

            if (onlyForProductionBuildings)
            {
                matched = matched && buildingDefinition.Family == BuildingFamily.Production;
            }

            // FullOrZero keeps the output while the needed event is active (while the hated one is
            // absent, inverted) and zeroes it otherwise, as the neighbour rules do.
            if (effectChoice == AffinityEffectChoice.FullOrZero)
            {
                return matched != inverted ? value : 0;
            }

            // Every other effect choice passes value through when unmatched. When matched, it adds
            // bonus, or multiplies by 1 + bonus * 0.5 under the global percent mode. Inversion
            // plays no part on this path.
            if (matched == false)
            {
                return value;
            }


            if (percent)
            {
                // For example, value 8 with bonus 1 gives 8 * 1.5 = 12.
                return value * (1 + bonus * ValuePerUnit);
            }

            return value + bonus;


        }

        /// <summary>
        /// When no event trait resolves, it logs an error and returns the text "NULL".
        /// </summary>
        protected override string TargetName(int[] pars)
        {
            EventTrait et = ActualEventTrait(pars);
            if (et != null)
            {
                return et.GetPrettyName(false);
            }
            Cat.Debug.LogError("Null eventTrait...");
            return "NULL";
        }

        /// <summary>
        /// SingleBonus and MultiBonus share one key, and only those bonus keys take the "_mult"
        /// suffix. Unhandled choices give an empty string.
        /// </summary>
        public override string EffectName
        {
            get
            {
                string t = "";
                if (effectChoice == AffinityEffectChoice.SingleBonus || effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    t = "event_powered";
                    if (inverted)
                    {
                        t = "event_inhibited";
                    }

                    if (percent)
                    {
                        t += "_mult";
                    }
                }
                else
                {
                    if (effectChoice == AffinityEffectChoice.SingleMalus)
                    {
                        t = "event_inhibited";
                    }
                    else
                    {
                        if (effectChoice == AffinityEffectChoice.FullOrZero)
                        {
                            t = "event_needer";
                            if (inverted)
                            {
                                t = "event_hater";
                            }
                        }
                    }
                }

                return t;
            }
        }
    }



    /// <summary>
    /// Driven by the raw value of targetScale. scaleMultiplier serves as the threshold for a match
    /// and, under MultiBonus, as the step size for counting bonuses.
    /// </summary>
    public class AffinityScale_BuildingTrait : BuildingTrait
    {
        public ScaleDefinition targetScale;
        /// <summary>
        /// Compared with the raw scale value and used as the MultiBonus divisor. It is also
        /// reported as SecondaryValue, and its absolute value is passed as a text parameter.
        /// </summary>
        public int scaleMultiplier = 1;
        public int bonus = 1;



        public static bool percent { get { return GConfig.I.bonusesAreMultipliers; } }
        public AffinityEffectChoice effectChoice;

        public override int Value
        {
            get
            {
                return bonus;
            }
        }
        public override int SecondaryValue
        {
            get
            {
                return scaleMultiplier;
            }
        }
        public override bool SecondaryIsRequirement
        {
            get { return true; }
        }

        public override bool Multiplies
        {
            get
            {
                return effectChoice == AffinityEffectChoice.MultiBonus;
            }
        }
        public override bool ChangesOutputValues
        {
            get { return true; }
        }

        public override int MaxOutputBonusForFeedback
        {
            get
            {
                return bonus;
            }
        }
        public override int MaxOutputBonusForBalance
        {
            get
            {
                return bonus;
            }
        }

        public override bool VisualizedOnTerrain
        {
            get
            {
                return false;
            }
        }


        public override bool UseSpecialPercentValue
        {
            get
            {
                return percent;
            }
        }
        public override float ValuePerUnit
        {
            get { return 0.5f; }
        }
        public override float CustomShownValue
        {
            get
            {
                if (percent)
                {
                    return 1 + bonus * ValuePerUnit;
                }

                return bonus;
            }
        }

        public override float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition, MapTerrain buildTerrain, out bool matched, int parameter, int[] parameters)
        {
            int rawScaleValue = Game.I.scalesHandler.GetRawValue(targetScale, true, true);

            // Normal traits match at or above the threshold and inverted ones at or below it. A
            // raw value equal to scaleMultiplier therefore matches either way.
            bool matches = rawScaleValue >= scaleMultiplier;
            if (inverted)
            {
                matches = rawScaleValue <= scaleMultiplier;
            }

            float ret = 0;
            switch (effectChoice)
            {
                case AffinityEffectChoice.FullOrZero:
                    if (matches)
                    {
                        ret = value;
                    }
                    else
                    {
                        ret = 0;
                    }
                    break;
                case AffinityEffectChoice.SingleBonus:
                    if (matches)
                    {
                        ret = value + bonus;
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
                case AffinityEffectChoice.MultiBonus:
                    // Integer division counts whole steps. Raw 7 with scaleMultiplier 3 gives 2,
                    // so value 5 and bonus 1 yield 7. Negative step counts are clamped to 0, and
                    // the sum is clamped at 0 as well.
                    int nMultipliers = rawScaleValue / scaleMultiplier;
                    nMultipliers = Mathf.Max(0, nMultipliers);

                    if (matches)
                    {
                        ret = Mathf.Max(0, value + bonus * nMultipliers);
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
            }

            // Other effect choices leave ret at 0. percent is not read in this calculation.
            matched = matches;

            return ret;
        }

        protected override string TargetName(int[] pars)
        {
            // A positive scaleMultiplier asks for the plus form of the scale's valued name.
            bool plus = scaleMultiplier > 0;
            return targetScale.GetValuedPrettyName(plus);
        }

        /// <summary>
        /// The "scale_" prefix is added last, after the "_mult" suffix. For example, MultiBonus
        /// with a negative bonus and percent on gives "scale_multiinhibited_mult".
        /// </summary>
        public override string EffectName
        {
            get
            {
                string t = "";
                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    t = "powered";
                    if (inverted || bonus < 0)
                    {
                        t = "multiinhibited";
                    }
                }
                else
                {
                    if (effectChoice == AffinityEffectChoice.SingleBonus)
                    {
                        t = "powered";
                        if (inverted || bonus < 0)
                        {
                            t = "inhibited";
                        }
                    }
                    else if (effectChoice == AffinityEffectChoice.SingleMalus)
                    {
                        t = "inhibited";
                    }
                    else if(effectChoice == AffinityEffectChoice.FullOrZero)
                    {
                        t = "needer";
                        // "hater" needs both inverted and a positive threshold; an inverted trait
                        // with scaleMultiplier 0 or below keeps "needer".
                        if(inverted && scaleMultiplier > 0)
                        {
                            t = "hater";
                        }
                    }
                }

                if (percent)
                {
                    t += "_mult";
                }

                t = "scale_" + t;

                return t;
            }
        }

        public override string[] GetCustomLocParameters(int[] pars)
        {
            return new string[] { Mathf.Abs(scaleMultiplier).ToString() };
        }

        public override bool ShowCrossOnTarget { get { return showCross; } }


        /// <summary>
        /// Unlike the neighbour traits' versions, these tests depend only on effectChoice.
        /// </summary>
        public bool IsType_RequiresAll() { return effectChoice == AffinityEffectChoice.FullOrZero; }
        public bool IsType_BonusOne() { return effectChoice == AffinityEffectChoice.SingleBonus; }
        public bool IsType_BonusEach() { return effectChoice == AffinityEffectChoice.MultiBonus; }

        public bool IsType_MalusOne() { return effectChoice == AffinityEffectChoice.SingleMalus; }
    }

    /// <summary>
    /// An all-or-nothing trait: output passes through while the season selector's condition holds,
    /// or while it does not hold when inverted, and is zero otherwise.
    /// </summary>
    public class AffinitySeason_BuildingTrait : BuildingTrait
    {
        public SeasonSelector Selector;

        public string SeasonString => Selector.SeasonString;

        public override bool VisualizedOnTerrain
        {
            get
            {
                return false;
            }
        }
        public override bool RequiredForAnyOutputAtAll_CheckBuildable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Flags the trait as a requirement when outputs are checked but not when buildability is
        /// checked.
        /// </summary>
        public override bool RequiredForAnyOutputAtAll_CheckOutputs
        {
            get
            {
                return true;
            }
        }
        public override bool ChangesOutputValues { get { return true; } }

        public override float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition, MapTerrain buildTerrain, out bool matched, int parameter, int[] parameters)
        {
            bool matches = Selector.MatchesCondition();
            if (inverted)
            {
                matches = !matches;
            }
            // For example, value 6 stays 6 in a matching season and becomes 0 otherwise.
            float ret = matches ? value : 0;
            matched = matches;

            return ret;
        }

        protected override string TargetName(int[] pars)
        {
            // Looks up localized text under "season_" followed by the selector's season string.
            return Cat.Localization.LocalizationEngine.GetText("season_" + SeasonString);
        }

        public override string EffectName
        {
            get
            {

                string t = "needer";
                if (inverted)
                {
                    t = "hater";
                }
                return "season_"+t;
            }
        }
        /// <summary>
        /// The cross is shown only for inverted traits.
        /// </summary>
        public override bool ShowCrossOnTarget { get { return inverted; } }
    }

    /// <summary>
    /// Tests neighbouring terrain, inner and outer cells, against terrainFilters, and can restrict
    /// results by building family. Besides the building affinity's effects, it handles SingleMalus,
    /// Depleting and ParametricBonus.
    /// </summary>
    public class AffinityTerrain_BuildingTrait : BuildingTrait
    {
        public int nRequiredForBonus = 1;
        public int bonus = 1;
        public override bool isMasked
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// MultiBonus and Depleting report no required count here. GetOutputResourcesValue still
        /// applies nRequiredForBonus whatever the effect choice.
        /// </summary>
        public override int NRequiredForMatching
        {
            get
            {
                if (effectChoice == AffinityEffectChoice.MultiBonus) return 0;
                if (effectChoice == AffinityEffectChoice.Depleting) return 0;
                return nRequiredForBonus;
            }
        }
        public TerrainSelectionFilters terrainFilters;
        public AffinityConditionChoice conditionChoice;
        public bool onlyForProductionBuildings;
        public bool onlyForDwellings;
        public AffinityEffectChoice effectChoice;
        public string customEffectName;
        public bool percent;

        /// <summary>
        /// ForceNotVisualizedOnTerrain is checked first, so it wins when both force flags are set.
        /// </summary>
        public bool ForceNotVisualizedOnTerrain;
        public bool ForceVisualizedOnTerrain;

        public override bool UseSpecialPercentValue
        {
            get
            {
                return percent;
            }
        }

        public override float ValuePerUnit
        {
            get { return 0.5f; }
        }
        public override float CustomShownValue
        {
            get
            {
                if (percent)
                {
                    return 1 + bonus * ValuePerUnit;
                }

                return bonus;
            }
        }

        public override int Value
        {
            get
            {
                return bonus;
            }
        }

        public override bool Multiplies
        {
            get
            {
                return effectChoice == AffinityEffectChoice.MultiBonus;
            }
        }
        public override bool ChangesOutputValues { get { return true; } }
        public override int ChangesOutputValuesWithX
        {
            get
            {
                // Only the AtLeastOne and MultiBonus pair reports a per-neighbour amount.
                if (!IsType_BonusEach()) return 0;
                return bonus;
            }
        }

        public int MaxTilesForBonuses
        {
            get
            {
                return Grid.SelectionGridType(conditionGridType).relativeDirections.Count();
            }
        }

        public override int MinOutputBonusForFeedback
        {
            get
            {
                if (effectChoice == AffinityEffectChoice.None)
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.ParametricBonus)
                {
                    return GConfig.I.minParametricBonus;
                }

                return 0;
            }
        }

        public override int MaxOutputBonusForFeedback
        {
            get
            {
                if (effectChoice == AffinityEffectChoice.None)
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.ParametricBonus)
                {
                    return GConfig.I.maxParametricBonus;
                }

                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    // This assumes every grid direction matches, so 6 directions with bonus 2
                    // report 12.
                    return MaxTilesForBonuses*bonus;
                }

                return bonus;
            }
        }

        public override int MaxOutputBonusForBalance
        {
            get
            {

                // Extracting traits, which use ParametricBonus, contribute 0 to balance, and this
                // check comes before all the others.
                if (IsType_Extracting())
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.None)
                {
                    return 0;
                }

                if (effectChoice == AffinityEffectChoice.ParametricBonus)
                {
                    return GConfig.I.maxParametricBonus;
                }

                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    return MaxTilesForBonuses*bonus;
                }

                return bonus;
            }
        }

        /// <summary>
        /// Precedence runs: forced off, then forced on, then extracting, then the base rule.
        /// </summary>
        public override bool VisualizedOnTerrain
        {
            get
            {
                if (ForceNotVisualizedOnTerrain)
                {
                    return false;
                }
                if (ForceVisualizedOnTerrain)
                {
                    return true;
                }

                if (IsType_Extracting())
                {
                    return true;
                }
                return base.VisualizedOnTerrain;
            }
        }

        public override bool VisualizeOnlyWithGridColor
        {
            get
            {
                if (IsType_Extracting())
                {
                    return true;
                }

                return base.VisualizeOnlyWithGridColor;
            }
        }

        public override bool AffectsTerrainSelection { get { return true; } }

        public override bool ShowWrongTiles
        {
            get { return conditionChoice == AffinityConditionChoice.AllMustMatch; }
        }
        public override bool RequiredForAnyOutputAtAll_CheckBuildable
        {
            get
            {
                return effectChoice == AffinityEffectChoice.FullOrZero;
            }
        }

        /// <summary>
        /// Counts matching neighbours, applies AllMustMatch or AtLeastOne, the count threshold,
        /// inversion and the family restrictions, then applies effectChoice. Here the threshold
        /// runs before inversion: with nRequiredForBonus 2, one match and inverted set, matches
        /// becomes false and then true. Raw leaves matches false. buildTerrain must not be null.
        /// </summary>
        public override float GetOutputResourcesValue(ResourceType resType, float value, BuildingDefinition buildingDefinition, MapTerrain buildTerrain, out bool matched, int parameter, int[] parameters)
        {
            List<Cell> otherCells = Game.I.grid.GetNeighboursForTraits(buildTerrain.cell, conditionGridType);

            int matchedNeighbours = 0;
            bool matchedAll = true;

            for (var i = 0; i < otherCells.Count; i++)
            {
                var cell = otherCells[i];

                bool thisMatching = false;
                // Outer cells go through MatchesOuterCondition and inner cells through
                // MatchesCondition; both end in terrainFilters.
                if (cell.isOuter)
                {
                    MapOuterTerrain outer = Game.I.mapController.GetOuterTerrain(cell);

                    thisMatching = MatchesOuterCondition(outer);
                }
                else       
                {
                    MapTerrain terrain = Game.I.mapController.GetTerrain(cell);
                    thisMatching = MatchesCondition(terrain);
                }


                if (thisMatching)
                {
                    matchedNeighbours += 1;
                }
                else
                {
                    matchedAll = false;
                }
            }

            bool matches = false;
            switch (conditionChoice)
            {
                case AffinityConditionChoice.AllMustMatch:
                    matches = matchedAll;
                    break;
                case AffinityConditionChoice.AtLeastOne:
                    matches = matchedNeighbours > 0;
                    break;
            }

            if (nRequiredForBonus > 1)
            {
                if (matchedNeighbours < nRequiredForBonus)
                {
                    matches = false;
                }
            }

            if (inverted)
            {
                matches = !matches;
            }

            // The family restrictions come after inversion, so they can only remove a match. Since
            // a definition has one Family, setting both flags leaves matches false.
            if (onlyForProductionBuildings)
            {
                matches = matches && buildingDefinition.Family == BuildingFamily.Production;
            }
            if (onlyForDwellings)
            {
                matches = matches && buildingDefinition.Family == BuildingFamily.Dwelling;
            }


            float ret = 0;
            switch (effectChoice)
            {
                case AffinityEffectChoice.FullOrZero:
                    if (matches)
                    {
                        ret = value;
                    }
                    else
                    {
                        ret = 0;
                    }
                    break;
                case AffinityEffectChoice.SingleBonus:
                    if (matches)
                    {
                        if(percent)
                        {
                            ret = value * (1+bonus*ValuePerUnit);
                        }
                        else
                        {
                            ret = value + bonus;
                        }
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
                case AffinityEffectChoice.SingleMalus:
                    // Subtracts bonus when the condition fails: value 5 with bonus 2 gives 3. The
                    // result is not clamped here.
                    if (matches == false)
                    {
                        ret = value - bonus;
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
                case AffinityEffectChoice.MultiBonus:
                    if (matches)
                    {
                        ret = value + bonus * matchedNeighbours;
                    }
                    else
                    {
                        ret = value;
                    }
                    break;
                case AffinityEffectChoice.Depleting:
                    // Depleting keeps value only while matched, the same arithmetic as FullOrZero.
                    if (matches)
                    {
                        ret = value;
                    }
                    else
                    {
                        ret = 0;
                    }
                    break;
                // Takes the largest parametric bonus over all neighbour cells, regardless of
                // matches. For example, bonuses of 1, 3 and 2 add 3 to value. maxParam starts at
                // 0, so negative bonuses add nothing.
                case AffinityEffectChoice.ParametricBonus:
                    float maxParam = 0;

                    for (var i = 0; i < otherCells.Count; i++)
                    {
                        var cell = otherCells[i];
                        ITerrainSelectable terrain = Game.I.mapController.GetTerrainSelectable(cell);

                        maxParam = Mathf.Max(maxParam, SharedTerrainLogic.GetParametricBonus(terrain, buildingDefinition, resType));
                    }
                    ret = value + maxParam;
                    break;
            }

            // Effect choices without a case, such as None, leave ret at 0.
            matched = matches;
            return ret;
        }

        protected override bool MatchesOuterCondition(MapOuterTerrain terrain)
        {
            // With the cheat on, every outer cell matches; unlike the building trait, there is no
            // special handling for inverted.
            if (TConfig.I.CheatTraitsFulfilled)
            {
                return true;
            }

            // Outer terrain that cannot produce never matches, and this is checked before the
            // filters.
            if (terrain.CanProduce() == false)
            {
                return false;
            }

            return terrainFilters.MatchesFilters(terrain);
        }

        protected override bool MatchesCondition(MapTerrain terrain)
        {
            if (TConfig.I.CheatTraitsFulfilled)
            {
                return true;
            }

            // Inner terrain that cannot produce never matches. terrain is dereferenced here
            // without a null check, unless the cheat returns first.
            if (terrain.CanProduce() == false)
            {
                return false;
            }

            return terrainFilters.MatchesFilters(terrain);
        }

        protected override string TargetName(int[] pars)
        {
            return terrainFilters.GetPrettyName(false);
        }

        /// <summary>
        /// A non-empty customEffectName wins outright. The ParametricBonus and Depleting keys are
        /// assigned after the other branches. onlyFreeCells replaces both the needer and the hater
        /// keys with "terrain_needer_free".
        /// </summary>
        public override string EffectName
        {
            get
            {
                if (string.IsNullOrEmpty(customEffectName) == false)
                {
                    return customEffectName;
                }

                string t = "";


                if (effectChoice == AffinityEffectChoice.MultiBonus)
                {
                    t = "terrain_multipowered";
                    if (inverted)
                    {
                        t = "terrain_multiinhibited";
                    }
                }
                else
                {
                    if (effectChoice == AffinityEffectChoice.SingleBonus)
                    {
                        if (conditionChoice == AffinityConditionChoice.AllMustMatch)
                        {
                            t = "full";
                        }
                        else if (conditionChoice == AffinityConditionChoice.AtLeastOne)
                        {
                            t = "terrain_powered";
                            if(percent)
                            {
                                t += "_mult";
                            }
                        }
                    }
                    else
                    {
                        if (effectChoice == AffinityEffectChoice.SingleMalus)
                        {
                            t = "terrain_inhibited";
                        }
                        else
                        {
                            if (effectChoice == AffinityEffectChoice.FullOrZero)
                            {
                                if (conditionChoice == AffinityConditionChoice.AllMustMatch)
                                {
                                    t = "terrain_onlyneeder";
                                }
                                else if (conditionChoice == AffinityConditionChoice.AtLeastOne)
                                {
                                    t = "terrain_needer";
                                    if (inverted)
                                    {
                                        t = "terrain_hater";
                                    }

                                    if (terrainFilters.onlyFreeCells)
                                    {
                                        t = "terrain_needer_free";
                                    }
                                }
                            }
                        }
                    }



                    if (effectChoice == AffinityEffectChoice.ParametricBonus)
                    {
                        t = "terrain_extractor";
                    }
                    if (effectChoice == AffinityEffectChoice.Depleting)
                    {
                        t = "terrain_depleting";
                    }
                }

                return t;
            }
        }

        public override bool ShowCrossOnTarget { get { return showCross; } }

        public bool IsType_Full() { return conditionChoice == AffinityConditionChoice.AllMustMatch && effectChoice == AffinityEffectChoice.SingleBonus; }
        public bool IsType_RequiresOne() { return conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.FullOrZero; }
        public bool IsType_RequiresAll() { return conditionChoice == AffinityConditionChoice.AllMustMatch && effectChoice == AffinityEffectChoice.FullOrZero; }
        public bool IsType_BonusOne() { return conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.SingleBonus; }
        public bool IsType_BonusEach() { return conditionChoice == AffinityConditionChoice.AtLeastOne && effectChoice == AffinityEffectChoice.MultiBonus; }
        public bool IsType_BonusHug() { return customEffectName == "bonushug"; }
        public bool IsType_Extracting() { return effectChoice == AffinityEffectChoice.ParametricBonus; }
        public bool IsType_Depleting() { return effectChoice == AffinityEffectChoice.Depleting; }
    }

    /// <summary>
    /// Changes event odds instead of resources. The sign of probabilityBonus decides whether the
    /// trait attracts or repels events that carry the resolved event trait.
    /// </summary>
    public class AttractsEvents_BuildingTrait : BuildingTrait
    {
        public int probabilityBonus = 1;
        public EventTrait eventTrait;

        /// <summary>
        /// A target definition reference in the parameters overrides the configured eventTrait. If
        /// its GED is not an EventTrait, the as-cast yields null.
        /// </summary>
        public EventTrait ActualEventTrait(int[] parameters)
        {
            EventTrait t = eventTrait;
            if (HasTargetDefRef(parameters))
            {
                t = TargetDefRef(parameters).GED as EventTrait;
            }

            return t;
        }

        public override int ProbabilityBonus
        {
            get { return probabilityBonus; }
        }
        public override bool IsAttractingOrRepelling
        {
            get
            {
                return true;
            }
        }
        public override bool VisualizedOnTerrain
        {
            get
            {
                return false;
            }
        }
        public override string EffectName
        {
            get
            {
                if (Attracting == false)
                {
                    return "repelling";
                }

                return "attracting";
            }
        }
        /// <summary>
        /// Reads the configured eventTrait directly, without the parameter override that
        /// ActualEventTrait applies. With none set, it shows the generic random-event text.
        /// </summary>
        protected override string TargetName(int[] pars)
        {
            if (eventTrait == null)
            {
                return Cat.Localization.LocalizationEngine.GetText("random_event_trait");
            }

            return eventTrait.GetPrettyName(false);
        }
        public override bool ShowCrossOnTarget { get { return Repelling; } }

        /// <summary>
        /// Zero or a negative probabilityBonus counts as repelling, so a bonus of 0 repels rather
        /// than staying neutral.
        /// </summary>
        public bool Attracting
        {
            get { return ProbabilityBonus > 0; }
        }
        public bool Repelling
        {
            get { return !Attracting; }
        }

        /// <summary>
        /// Each check needs both the matching direction and an event that carries the resolved
        /// trait. Since Attracting and Repelling are opposites, at most one of AttractsEvent and
        /// RepelsEvent returns true for a given event.
        /// </summary>
        public override bool AttractsEvent(EventDefinition ev, int[] pars)
        {
            return Attracting && ev.HasTrait(ActualEventTrait(pars));
        }
        public override bool RepelsEvent(EventDefinition ev, int[] pars)
        {
            return Repelling && ev.HasTrait(ActualEventTrait(pars));
        }

    }
