/*
 * Turns short text tokens into selection-filter objects and event-effect components. The pip,
 * creature, building, terrain and resource parsers first clear fields on the filter object they
 * are given. They then switch on a subtype token and look up definitions in static dictionaries
 * through SafeGet, often with a prefixed key such as "css_", "tag_", "label_" or "bss_". Several
 * helpers also read shared static fields rather than parameters, such as eventSelectBonus,
 * eventEffectBonus, eventEffectType and the scale strings, so callers must fill these first.
 * CheckBonusEffects and CheckScaleChangeEffects attach effect components to a GameObject, and
 * CheckBonusEffects also appends the effects it creates to wantedEffects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static CSVAssetInterpreter;

public partial class CSVAssetInterpreter
{
    /// <summary>
    /// Sets one creature filter from a subtype/name pair. Each case replaces a single field with a
    /// one-element array or a lookup result and clears nothing else. An unrecognised subtype leaves
    /// the filter untouched. For example, ("css", "abc") looks up the key "css_abc".
    /// </summary>
    static void ParseCreatureFilters(CreatureSelectionFilters creatureSelectionFilters, string selectSubtype, string selectName)
    {
        switch (selectSubtype)
        {
            case "def":
                creatureSelectionFilters.definitions = new CreatureDefinition[] { creature_dict.SafeGet(selectName) };
                break;
            case "trait":
                // The `as CreatureTrait` cast yields null when the stored trait is another kind,
                // so the array then holds a single null entry.
                creatureSelectionFilters.traits = new CreatureTrait[] { traits_dict.SafeGet(selectName) as CreatureTrait };
                break;
            case "css":
                creatureSelectionFilters.withCSS = creature_ss_dict.SafeGet("css_" + selectName);
                break;
        }
    }

    /// <summary>
    /// Splits a joined "type_name" token and forwards it as a constraint. For example,
    /// "taglink-actor_friend" becomes type "taglink-actor" and name "friend". A token with no
    /// underscore is passed on whole as the name with subtype "def".
    /// </summary>
    static void ParseConstraintPipFilters(PipSelectionFilters pipSelectionFilters, string joined_string)
    {
        var splitted = joined_string.Split('_');
        if (splitted.Length > 1)
        {
            var type = splitted[0];
            // Replace removes every occurrence of type + "_", not only the leading one, so a name
            // that repeats the prefix loses it too.
            var name = joined_string.Replace(type + "_", "");
            // selectBonus is passed as "", so the bonus flags at the end of ParsePipFilters all
            // come out false here.
            ParsePipFilters(pipSelectionFilters, splitted[0], name, "", isConstraint: true);
        }
        else
        {
            ParsePipFilters(pipSelectionFilters, "def", splitted[0], "", isConstraint: true);
        }
    }


    /// <summary>
    /// Configures a pip filter from a subtype, a name and an optional bonus string. The switch sets
    /// the subtype's own field, and the bonus string then adds flags that apply whatever the
    /// subtype. With isConstraint set, most selection cases also restrict pipState to Movable.
    /// </summary>
    static void ParsePipFilters(PipSelectionFilters pipSelectionFilters, string selectSubtype, string selectName, string selectBonus, bool isConstraint = false)
    {
        // These fields are cleared before the switch, so values left on the passed object by an
        // earlier call don't combine with the new selection.
        pipSelectionFilters.jobDefinition = null;
        pipSelectionFilters.morphDefinition = null;
        pipSelectionFilters.vipDefinition = null;
        pipSelectionFilters.withCSS = null;
        pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Any;
        pipSelectionFilters.onlyWithTags = new TraitDefinition[0];
        pipSelectionFilters.anyClass = false;
        pipSelectionFilters.anyProfession = false;
        pipSelectionFilters.anyRace = false;

        // Only the subtype is lowercased. selectName is compared as given, so the "any" checks
        // below match only lowercase "any".
        selectSubtype = selectSubtype.ToLower();
        switch (selectSubtype)
        {
            case "job":
                if (selectName == "any")
                    pipSelectionFilters.anyProfession = true;
                else
                    pipSelectionFilters.jobDefinition = GetJob(selectName);

                // Constraint selections need the pip in the Movable state. Plain selections keep
                // the Any state set above.
                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "morph":
                pipSelectionFilters.morphDefinition = morph_dict.SafeGet(selectName);

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "vip":
                pipSelectionFilters.vipDefinition = GetVip(selectName);

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "race":
                if (selectName == "any")
                    pipSelectionFilters.anyRace = true;
                else
                    pipSelectionFilters.raceDefinition = GetRace(selectName);

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "class":
                if (selectName == "any")
                    pipSelectionFilters.anyClass = true;
                else
                    pipSelectionFilters.classDefinition = GetClass(selectName);

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "tag":
                pipSelectionFilters.onlyWithTags = new TraitDefinition[] { traits_dict.SafeGet("tag_" + selectName) };

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "villagedays":
                // int.Parse throws on a non-numeric name, so "villagedays" needs a whole number
                // such as "3".
                pipSelectionFilters.onlyIfInVillageForTurns = int.Parse(selectName);

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "taglink":
                pipSelectionFilters.onlyWithTagLink = labels_dict.SafeGet("label_" + selectName);
                // For the taglink cases, selectBonus doubles as a turn count when it is a plain
                // integer. A non-numeric bonus leaves onlyWithTagLinkTurns unchanged and is still
                // split into flags below.
                if (int.TryParse(selectBonus, out int turns))
                    pipSelectionFilters.onlyWithTagLinkTurns = turns;

                pipSelectionFilters.getOnlyActorForTagLink = false;
                pipSelectionFilters.getOnlyPassiveForTagLink = false;

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "taglink-actor":
                pipSelectionFilters.onlyWithTagLink = labels_dict.SafeGet("label_" + selectName);
                if (int.TryParse(selectBonus, out int turns1))
                    pipSelectionFilters.onlyWithTagLinkTurns = turns1;

                pipSelectionFilters.getOnlyActorForTagLink = true;
                pipSelectionFilters.getOnlyPassiveForTagLink = false;

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "taglink-passive":
                pipSelectionFilters.onlyWithTagLink = labels_dict.SafeGet("label_" + selectName);
                if (int.TryParse(selectBonus, out int turns2))
                    pipSelectionFilters.onlyWithTagLinkTurns = turns2;

                pipSelectionFilters.getOnlyActorForTagLink = false;
                pipSelectionFilters.getOnlyPassiveForTagLink = true;

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            // This case ends with actor-only and first-only both set. The passive flag is not
            // assigned here.
            case "taglink-actor-first":
                pipSelectionFilters.onlyWithTagLink = labels_dict.SafeGet("label_" + selectName);
                if (int.TryParse(selectBonus, out int turns3))
                    pipSelectionFilters.onlyWithTagLinkTurns = turns3;

                pipSelectionFilters.getOnlyActorForTagLink = true;
                pipSelectionFilters.getOnlyFirstForTagLink = false;

                pipSelectionFilters.getOnlyFirstForTagLink = true;

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "taglink-passive-first":
                pipSelectionFilters.onlyWithTagLink = labels_dict.SafeGet("label_" + selectName);
                if (int.TryParse(selectBonus, out int turns4))
                    pipSelectionFilters.onlyWithTagLinkTurns = turns4;

                pipSelectionFilters.getOnlyActorForTagLink = false;

                pipSelectionFilters.getOnlyFirstForTagLink = true;
                pipSelectionFilters.getOnlyPassiveForTagLink = true;

                if (isConstraint)
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Movable;

                break;
            case "css":
                // selectName becomes the CSS name, so "css" with "abc" looks up "css_abc". The
                // literal "css" is passed as the alignment text used by the "any" branch of
                // ParsePipCSS.
                ParsePipCSS(pipSelectionFilters, selectName, selectSubtype);
                break;
            case "state":
                // The TryParse result is ignored, so pipState takes whatever value the out
                // parameter holds after the call.
                pipSelectionFilters.pipState = ParsePipState(selectName);
                break;
            case "dead":
                // The name must parse as a DeathType value. EnumUtils.Parse handles the text.
                pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Dead;
                pipSelectionFilters.deathType = EnumUtils.Parse<DeathType>(selectName);
                break;
        }

        // Bonus flags are dash-separated words. For example, "child-novips" sets isChild and
        // nonVipOnly and leaves noProfession false.
        pipSelectionFilters.isChild = false;
        pipSelectionFilters.nonVipOnly = false;
        if (!String.IsNullOrEmpty(selectBonus))
        {
            var bonusVals = selectBonus.Split('-');
            if ((bonusVals.Length != 0))
            {
                pipSelectionFilters.isChild = bonusVals.Contains("child");
                pipSelectionFilters.nonVipOnly = bonusVals.Contains("novips");
                pipSelectionFilters.noProfession = bonusVals.Contains("nojob");

                // "disappeared" runs after the switch, so it overrides any pipState chosen above
                // with Dead and a Disappear death type.
                if (bonusVals.Contains("disappeared"))
                {
                    pipSelectionFilters.pipState = PipSelectionFilters.PipStateType.Dead;
                    pipSelectionFilters.deathType = DeathType.Disappear;
                }
            }
        }
    }

    /// <summary>
    /// Either sets an "any CSS of this alignment" filter or a specific CSS. It clears both first,
    /// so only one is active. For example, ("any", "Bad") parses the alignment from subType and
    /// returns before any lookup.
    /// </summary>
    public static void ParseCreatureCSS(CreatureSelectionFilters filters, string type, string subType)
    {
        filters.withCSS = null;
        filters.onlyWithAnySS = Alignment.NONE;
        if (!string.IsNullOrEmpty(type))
        {
            if (type.ToLower() == "any")
            {
                filters.onlyWithAnySS = EnumUtils.Parse<Alignment>(subType);
                return;
            }
            // The lookup key is built from the type parameter.
            filters.withCSS = creature_ss_dict.SafeGet("css_" + type);
        }
    }

    /// <summary>
    /// Same scheme as ParseCreatureCSS but writes withAnyCSS on a pip filter. An empty or null type
    /// leaves both fields cleared.
    /// </summary>
    public static void ParsePipCSS(PipSelectionFilters filters, string type, string subType)
    {
        filters.withCSS = null;
        filters.withAnyCSS = Alignment.NONE;
        if (!string.IsNullOrEmpty(type))
        {
            if (type.ToLower() == "any")
            {
                filters.withAnyCSS = EnumUtils.Parse<Alignment>(subType);
                return;
            }
            filters.withCSS = creature_ss_dict.SafeGet("css_" + type);
        }
    }

    private static PipSelectionFilters.PipStateType ParsePipState(string selectName)
    {
        EnumUtils.TryParse(selectName, out PipSelectionFilters.PipStateType pipState);
        return pipState;
    }

    /// <summary>
    /// Configures a building filter from a subtype and name. The bonus flags come from the shared
    /// static eventSelectBonus, not from a parameter, so that field must be set for the current row
    /// before calling.
    /// </summary>
    static void ParseBuildingFilters(BuildingSelectionFilters buildingSelectionFilters, string selectSubtype, string selectName, bool forSelector = false)
    {
        buildingSelectionFilters.onlyOfDefinitions = null;
        buildingSelectionFilters.onlyWithTraits = null;
        buildingSelectionFilters.onlyWithTypes = null;
        buildingSelectionFilters.onlyWithType2s = null;
        buildingSelectionFilters.onlyWithBSS = null;
        buildingSelectionFilters.onlyProducingDef = null;
        buildingSelectionFilters.onlyProducingTrait = null;
        // onlyOfSpecialCategory is not in this reset list and is written only by the
        // "specialcategory" case.
        buildingSelectionFilters.onlyOfFamily = BuildingFamily.None;

        switch (selectSubtype)
        {
            case "specialcategory":
                buildingSelectionFilters.onlyOfSpecialCategory = EnumUtils.Parse<BuildingSpecialCategory>(selectName);
                break;
            case "family":
                buildingSelectionFilters.onlyOfFamily = EnumUtils.Parse<BuildingFamily>(selectName);
                break;
            case "def":
                buildingSelectionFilters.onlyOfDefinitions = new BuildingDefinition[] { building_dict.SafeGet(selectName) };
                break;
            case "trait":
                buildingSelectionFilters.onlyWithTraits = new BuildingTrait[] { building_trait_dict.SafeGet(selectName) };
                break;
            case "type":
                buildingSelectionFilters.onlyWithTypes = new BuildingType[] { EnumUtils.Parse<BuildingType>(selectName) };
                break;
            case "sub":
                // The combined name expands into the five dwelling subtypes listed, instead of
                // parsing a single enum value.
                if (selectName == "dwelling_pipsany")
                {
                    buildingSelectionFilters.onlyWithType2s = new BuildingType2[] { BuildingType2.Dwelling_PipsBasic, BuildingType2.Dwelling_PipsMiddle, BuildingType2.Dwelling_PipsNoble, BuildingType2.Dwelling_PipsPoor, BuildingType2.Dwelling_Center };
                    break;
                }
                buildingSelectionFilters.onlyWithType2s = new BuildingType2[] { EnumUtils.Parse<BuildingType2>(selectName) };
                break;
            case "bss":
                buildingSelectionFilters.onlyWithBSS = building_ss_dict.SafeGet("bss_" + selectName);
                break;
            case "prod-def":
                buildingSelectionFilters.onlyProducingDef = new ResourceType[] { resource_dict.SafeGet(selectName) };
                break;
            case "prod-trait":
                buildingSelectionFilters.onlyProducingTrait = new ResourceTrait[] { resource_trait_dict.SafeGet(selectName) };
                break;
        }
        
        // onlyProducing starts false and only "prod" or "prodnodyn" in the bonus turns it on.
        // "noprod" restores the same false value explicitly.
        buildingSelectionFilters.onlyProducing = false;

        if (!String.IsNullOrEmpty(eventSelectBonus))
        {
            var bonusVals = eventSelectBonus.Split('-');
            if ((bonusVals.Length != 0))
            {
                // Each flag is true only when its word appears. For example, "active-prod" sets
                // onlyActive and onlyProducing and clears the rest. "ruined" sets both onlyRuined
                // and canBeRuined.
                buildingSelectionFilters.onlyActive = bonusVals.Contains("active");
                buildingSelectionFilters.onlyRuined = bonusVals.Contains("ruined");
                buildingSelectionFilters.canBeRuined = bonusVals.Contains("ruined");
                buildingSelectionFilters.onlyDamaged = bonusVals.Contains("damaged");
                buildingSelectionFilters.onlyIsolated = bonusVals.Contains("isolated");
                buildingSelectionFilters.onlyFullNeighbours = bonusVals.Contains("full");
                if (bonusVals.Contains("prod") || bonusVals.Contains("prodnodyn"))
                {
                    buildingSelectionFilters.onlyProducing = true;
                }
                else if (bonusVals.Contains("noprod"))
                {
                    buildingSelectionFilters.onlyProducing = false;
                }
            }
        }
        // Selector use additionally excludes buildings that already carry a dynamic trait, but
        // only when the shared eventEffectType is "deftrait".
        if (forSelector)
        {
            buildingSelectionFilters.withoutDynTraitAlready = eventEffectType == "deftrait";
        }
    }

    /// <summary>
    /// Splits "subtype_name[_bonus]". For example, "def_forest_free" gives subtype "def", name
    /// "forest" and bonus "free". At least two parts are required, because splitted[1] is indexed
    /// directly.
    /// </summary>
    static void ParseTerrainFilters(TerrainSelectionFilters terrainSelectionFilters, string joinedString)
    {
        var splitted = joinedString.Split('_');
        ParseTerrainFilters(terrainSelectionFilters, splitted[0], splitted[1], splitted.Length > 2 ? splitted[2] : "");
    }

    static void ParseTerrainFilters(TerrainSelectionFilters terrainSelectionFilters, string selectSubtype, string selectName, string eventSelectBonus)
    {
        terrainSelectionFilters.onlyOfDefinitions = null;
        terrainSelectionFilters.onlyWithTraits = null;
        terrainSelectionFilters.onlySupportingBuildings = null;

        switch (selectSubtype)
        {
            case "def":
                terrainSelectionFilters.onlyOfDefinitions = new TerrainDefinition[] { terrain_dict.SafeGet(selectName) };
                break;
            case "trait":
                // Terrain trait keys are the name with a "_terraintrait" suffix, unlike the
                // prefixed keys used elsewhere.
                terrainSelectionFilters.onlyWithTraits = new TerrainTrait[] { terrain_trait_dict.SafeGet(selectName + "_terraintrait") };
                break;
            case "support":
                // "support" turns on onlyFreeCells, but a non-empty bonus below reassigns it from
                // the presence of "free".
                terrainSelectionFilters.onlyFreeCells = true;
                terrainSelectionFilters.onlySupportingBuildings = new BuildingDefinition[] { building_dict.SafeGet(selectName) };
                break;
        }

        if (!String.IsNullOrEmpty(eventSelectBonus))
        {
            var bonusVals = eventSelectBonus.Split('-');
            if ((bonusVals.Length != 0))
            {
                terrainSelectionFilters.onlyFreeCells = bonusVals.Contains("free");
            }
        }
    }

    /// <summary>
    /// Maps a resource token to filters. For example, "rnd" means random resources, "any_trait_x"
    /// means a random type with trait "x", "trait_x" means trait "x", and "type_x" or "def_x" means
    /// resource "x".
    /// </summary>
    static void ParseResourceFilters(ResourceSelectionFilters resourceFilters, string s)
    {
        resourceFilters.useRandomResources = false;
        resourceFilters.useRandomResType = false;
        resourceFilters.onlyOfTypes = null;
        resourceFilters.onlyWithTraits = null;

        if (s == "rnd")
        {
            resourceFilters.useRandomResources = true;
        }
        else if (s.StartsWith("any_"))
        {
            resourceFilters.useRandomResType = true;
            resourceFilters.onlyWithTraits = new ResourceTrait[] { resource_trait_dict.SafeGet(s.Replace("any_trait_", "")) };
        }
        else if (s.Contains("trait_"))
        {
            resourceFilters.onlyWithTraits = new ResourceTrait[] { resource_trait_dict.SafeGet(s.Replace("trait_", "")) };
        }
        else
        {
            // A bare name with neither prefix is used as the resource key unchanged.
            var type = s.Replace("type_", "");
            type = type.Replace("def_", "");
            resourceFilters.onlyOfTypes = new ResourceType[] { resource_dict.SafeGet(type) };
        }
    }

    /// <summary>
    /// Fills the amount on a resource effect from text. An "N%" string sets a fraction. A plain
    /// integer sets a value scaled by multiplier. Any text containing 't' is flagged as threat
    /// based and reduced to the part after '*'. For example, "t*4" with multiplier 1.5 gives
    /// threatBased true and value 6.
    /// </summary>
    static void ParseResValue(ResourceAtPipoEffect resEffect, string s, float multiplier = 1f)
    {
        resEffect.percent = 0f;
        resEffect.value = 0;
        resEffect.threatBased = false;

        // The 't' branch needs a '*' in the string. Without one, Split returns a single element
        // and index 1 throws.
        if (s.Contains("t"))
        {
            resEffect.threatBased = true;
            s = s.Split('*')[1];
        }

        if (s.Contains("%"))
        {
            // "99%" is special-cased to a full 1.0 fraction. Other percentages divide by 100, so
            // "25%" gives 0.25. The multiplier is not applied on this path.
            if (s == "99%")
            {
                resEffect.percent = 1f;
            }
            else
            {
                resEffect.percent = int.Parse(s.Replace("%", "")) / 100f;
            }
        }
        else
        {
            // Whole numbers are parsed and then scaled with Mathf.RoundToInt, so 3 × 1.5 = 4.5
            // rounds to 4 under Unity's round-half-to-even.
            resEffect.value = int.Parse(s);
            resEffect.value = Mathf.RoundToInt(resEffect.value * multiplier);
        }
    }

    /// <summary>
    /// Reads the shared eventEffectBonus, a ';'-separated list of "kind:value" entries, and turns
    /// each into tag or label assignments on def or into effect components on eventLogicInstance.
    /// Entries with an unknown kind are ignored.
    /// </summary>
    static void CheckBonusEffects(EventDefinition def, GameObject eventLogicInstance)
    {
        // Both assignment arrays are cleared first, so they stay null unless a matching entry
        // exists.
        def.TagAssignments = null;
        def.ConnectionAssignments = null;
        if (!eventEffectBonus.IsNullOrEmpty())
        {
            foreach (var allBonuses in eventEffectBonus.Split(';'))
            {
                var split_value = allBonuses.Split(':');
                string tag_type = split_value[0];
                // An entry without ':' gets an empty value, which suits value-less kinds such as
                // "kill" or "disappear".
                string tag_value = split_value.Length > 1 ? split_value[1] : "";

                switch (tag_type)
                {
                    case "tag":
                        var tags = tag_value.Split(',');
                        var tagAssignments = new List<TagAssignment>();
                        foreach (var tagStr in tags)
                        {
                            string[] tagvalue = tagStr.Split('-');
                            // Each tag item is "name[-subset[-level]]". For example, "sick-all-2"
                            // looks up "tag_sick" with subset "all" and level 2. The explicit cast
                            // throws if the found trait is not a ParameterizableTraitDefinition,
                            // while a missing trait stays null and is logged and skipped.
                            var tagDef = (ParameterizableTraitDefinition)traits_dict.SafeGet("tag_" + tagvalue[0]);

                            if (tagDef == null)
                            {
                                UnityEngine.Debug.LogError("Could not find tag trait named " + tagStr);
                                continue;
                            }

                            var possibleTargets = ParseSubset(tagDef, tagDef.TargetDefType, tagvalue.Length > 1 ? tagvalue[1] : "");
                            // Level defaults to 1 when omitted. int.Parse throws on non-numeric
                            // text.
                            var level = tagvalue.Length > 2 ? int.Parse(tagvalue[2]) : 1;
                            var tagAssignment = new TagAssignment() { Trait = tagDef, Level = level, OptionsSubset = possibleTargets };
                            tagAssignments.Add(tagAssignment);
                        }
                        def.TagLinkInverted = false;
                        // Each tag or taginv entry replaces TagAssignments wholesale, so with
                        // several such entries only the last survives. TagLinkInverted likewise
                        // follows the last tag or label entry.
                        def.TagAssignments = tagAssignments.ToArray();
                        break;
                    case "taginv":
                        var invtags = tag_value.Split(',');
                        var invtagAssignments = new List<TagAssignment>();
                        foreach (var tagStr in invtags)
                        {
                            string[] tagvalue = tagStr.Split('-');
                            var tagDef = (ParameterizableTraitDefinition)traits_dict.SafeGet("tag_" + tagvalue[0]);

                            if (tagDef == null)
                            {
                                UnityEngine.Debug.LogError("Could not find tag trait named " + tagStr);
                                continue;
                            }

                            var possibleTargets = ParseSubset(tagDef, tagDef.TargetDefType, tagvalue.Length > 1 ? tagvalue[1] : "");
                            var level = tagvalue.Length > 2 ? int.Parse(tagvalue[2]) : 1;
                            var tagAssignment = new TagAssignment() { Trait = tagDef, Level = level, OptionsSubset = possibleTargets };
                            invtagAssignments.Add(tagAssignment);
                        }
                        def.TagLinkInverted = true;
                        def.TagAssignments = invtagAssignments.ToArray();
                        break;
                    // "tagact" and "tagconn" share one path. Each comma-separated name is looked
                    // up as "label_" + name, and missing labels are logged and dropped.
                    case "tagact":
                    case "tagconn":
                        var tagstr_actor = tag_value.Split(',');
                        var labelAssignments = new List<LabelDefinition>();
                        foreach (var tagstrActor in tagstr_actor)
                        {
                            var labelDef = labels_dict.SafeGet("label_" + tagstrActor);

                            if (labelDef == null)
                            {
                                UnityEngine.Debug.LogError("Could not find label named " + tagstrActor);
                                continue;
                            }

                            labelAssignments.Add(labelDef);
                        }
                        def.TagLinkInverted = false;
                        def.ConnectionAssignments = labelAssignments.ToArray();
                        break;
                    case "tagactinv":
                        var tagstrinv_actor = tag_value.Split(',');
                        var invlabelAssignments = new List<LabelDefinition>();
                        foreach (var tagstrActor in tagstrinv_actor)
                        {
                            var labelDef = labels_dict.SafeGet("label_" + tagstrActor);

                            if (labelDef == null)
                            {
                                UnityEngine.Debug.LogError("Could not find label named " + tagstrActor);
                                continue;
                            }

                            invlabelAssignments.Add(labelDef);
                        }
                        def.TagLinkInverted = true;
                        def.ConnectionAssignments = invlabelAssignments.ToArray();
                        break;
                    // Value is "type,amount". For example, "x,10" looks up the resource "x_gem".
                    // Both parts are indexed directly, so the comma is required.
                    case "gem":
                        var gem = tag_value.Split(',');
                        var gemType = gem[0];
                        var gemValue = gem[1];
                        var gemResourceType = resource_dict.SafeGet(gemType + "_gem");
                        // The gem and res entries request the same component type, and the effect
                        // is then registered in the shared wantedEffects list.
                        var gemGiveEffect = eventLogicInstance.GetOrAddComponent<GiveResourcesAtPipoEventEffect>();
                        ParseResValue(gemGiveEffect, gemValue);
                        gemGiveEffect.resourceFilters = new ResourceSelectionFilters() { onlyOfTypes = new ResourceType[] { gemResourceType } };
                        wantedEffects.Add(gemGiveEffect);
                        break;
                    case "res":
                        var res = tag_value.Split(',');
                        var resType = res[0];
                        var resValue = res[1];
                        var resResourceType = resource_dict.SafeGet(resType);
                        var resGiveEffect = eventLogicInstance.GetOrAddComponent<GiveResourcesAtPipoEventEffect>();
                        ParseResValue(resGiveEffect, resValue);
                        resGiveEffect.resourceFilters = new ResourceSelectionFilters() { onlyOfTypes = new ResourceType[] { resResourceType } };
                        wantedEffects.Add(resGiveEffect);
                        break;
                    case "disappear":
                        var disappear = eventLogicInstance.GetOrAddComponent<DisappearPipoEffect>();
                        wantedEffects.Add(disappear);
                        break;
                    case "kill":
                        var kill = eventLogicInstance.GetOrAddComponent<KillPipoEffect>();
                        wantedEffects.Add(kill);
                        break;
                    // Only the first comma-separated name is used as the CSS to cure.
                    case "pipcure":
                        var toCure = tag_value.Split(',');
                        var cureCSS = eventLogicInstance.GetOrAddComponent<CureCSSPipoEffect>();
                        cureCSS.curedCSSDef = creature_ss_dict.SafeGet("css_" + toCure[0]);
                        wantedEffects.Add(cureCSS);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Builds the list of definitions a parameterizable tag may target from paramStr. An empty
    /// paramStr returns an empty array. Types without a case, including TerrainDefinition, also
    /// return empty.
    /// </summary>
    static GameElementDefinition[] ParseSubset(ParameterizableTraitDefinition tagTrait, GameDefinitionType type, string paramStr)
    {
        var possibleTargets = new List<GameElementDefinition>();
        if (paramStr.IsNullOrEmpty())
            return possibleTargets.ToArray();

        switch (type)
        {
            case GameDefinitionType.ResourceType:
                possibleTargets.Add(resource_dict.SafeGet(paramStr.ToLower()));
                break;
            case GameDefinitionType.CreatureDefinition:
                possibleTargets.Add(creature_dict.SafeGet(paramStr.ToLower()));
                break;
            case GameDefinitionType.EventDefinition:
                // "bad", "good" and "weather" gather every EventTrait in traits_dict with that
                // property. Any other text is looked up as "event_tag_" + lowercase name.
                switch (paramStr)
                {
                    case "bad":
                        possibleTargets.AddRange(traits_dict.Values.Where(x => (x is EventTrait) && ((x as EventTrait).Alignment == Alignment.Bad)));
                        break;
                    case "good":
                        possibleTargets.AddRange(traits_dict.Values.Where(x => (x is EventTrait) && ((x as EventTrait).Alignment == Alignment.Good)));
                        break;
                    case "weather":
                        possibleTargets.AddRange(traits_dict.Values.Where(x => (x is EventTrait) && (x as EventTrait).IsWeatherTag));
                        break;
                    default:
                        possibleTargets.Add(traits_dict.SafeGet("event_tag_" + paramStr.ToLower()));
                        break;
                }
                break;
            case GameDefinitionType.BuildingDefinition:
                possibleTargets.Add(building_dict.SafeGet(paramStr.ToLower()));
                break;
            case GameDefinitionType.CSSDefinition:
                // "all" is compared before lowercasing, so only lowercase "all" adds every entry
                // of the dictionary.
                if (paramStr == "all")
                {
                    possibleTargets.AddRange(creature_ss_dict.Values);
                }
                else
                {
                    possibleTargets.Add(creature_ss_dict.SafeGet("css_" + paramStr.ToLower()));
                }
                break;
            case GameDefinitionType.BSSDefinition:
                if (paramStr == "all")
                {
                    possibleTargets.AddRange(building_ss_dict.Values);
                }
                else
                {
                    possibleTargets.Add(building_ss_dict.SafeGet("bss_" + paramStr.ToLower()));
                }
                break;
            case GameDefinitionType.TerrainDefinition:
                break;
        }

        return possibleTargets.ToArray();
    }

    /// <summary>
    /// Returns the component or null. A null result is reported as a warning and never added. The
    /// out parameter always equals the return value.
    /// </summary>
    static T FindEffect<T>(out EventEffect foundEffect, GameObject eventLogicPrefab) where T : EventEffect
    {
        var effect = eventLogicPrefab.GetComponent<T>();
        if (effect == null)
        {
            Cat.Debug.LogWarning($"Could not find {typeof(T)} in {eventLogicPrefab.name}");
        }
        foundEffect = effect;
        return effect;
    }

    /// <summary>
    /// Like FindEffect, but a missing component is added to go, so the result is non-null for a
    /// valid GameObject.
    /// </summary>
    static T FindOrAddEffect<T>(out EventEffect foundEffect, GameObject go) where T : EventEffect
    {
        var effect = go.GetComponent<T>();
        if (effect == null)
        {
            effect = go.AddComponent<T>();
        }
        foundEffect = effect;
        return effect;
    }

    /// <summary>
    /// Rebuilds the scale-raising effect for an event from the shared scale fields. It removes
    /// existing scale effect components, picks the world-level or element-level variant, and adds
    /// up to two scales to it.
    /// </summary>
    static void CheckScaleChangeEffects(EventDefinition def, GameObject instanceGo)
    {
        // Components are destroyed immediately, so the AddComponent calls below start from an
        // object with no scale effect of either kind.
        foreach (var voidScale in instanceGo.GetComponents<RaiseScaleVoidEventEffect>().ToList())
        {
            GameObject.DestroyImmediate(voidScale);
        }

        foreach (var gameElementScale in instanceGo.GetComponents<RaiseScaleGameElementEventEffect>().ToList())
        {
            GameObject.DestroyImmediate(gameElementScale);
        }

        // A season event counts as having a first scale even when scaleStr_1 is empty.
        var hasScale_1 = scaleStr_1 != "" || def.IsSeason();
        var hasScale_2 = scaleStr_2 != "";

        IRiseScaleEffect raiseScaleEffect = null;
        // This condition holds whenever hasScale_1 or hasScale_2 does, and each branch either
        // assigns raiseScaleEffect or throws, so it is non-null in the two blocks below.
        if (def.IsSeason() || hasScale_1 || hasScale_2)
        {
            // An explicit scale-change effect chooses by subtype: "pip" targets a game element and
            // "world" is void. Any other subtype throws.
            if (eventEffectTarget == "scale" && eventEffectType == "change")
            {
                switch (eventEffectSubtype)
                {
                    case "pip":
                        raiseScaleEffect = instanceGo.AddComponent<RaiseScaleGameElementEventEffect>();
                        break;
                    case "world":
                        raiseScaleEffect = instanceGo.AddComponent<RaiseScaleVoidEventEffect>();
                        break;
                    default:
                        throw new Exception("No event effect subtype " + eventEffectSubtype);
                }
            }
            else
            {
                // Choice events, or rows whose minimum target count parses to 0, have no target
                // and use the void variant. For example, target "pip" with min targets "1" on a
                // non-choice event gets the game-element variant.
                if ((def.isChoice ? 0 : ParseInt(eventSelectMinTargets)) == 0)
                {
                    raiseScaleEffect = instanceGo.AddComponent<RaiseScaleVoidEventEffect>();
                }
                else
                {
                    switch (eventEffectTarget)
                    {
                        case "pip":
                        case "creature":
                        case "building":
                            raiseScaleEffect = instanceGo.AddComponent<RaiseScaleGameElementEventEffect>();
                            break;
                        default:
                            raiseScaleEffect = instanceGo.AddComponent<RaiseScaleVoidEventEffect>();
                            break;
                    }
                }
            }
        }

        if (hasScale_1)
        {
            // Luck comes from the definition (unless it is a boon) or from a negative raw change.
            // The sign is checked before ConvertScaleEffect replaces the value.
            var lucky = def.IsLucky() && !def.IsBoon;

            lucky |= scalechange_value_1 < 0f;
            scalechange_value_1 = ConvertScaleEffect(scalechange_value_1);

            // The parsed name is written back into the shared scaleStr_1 field before being used
            // as the scales_dict key.
            scaleStr_1 = ParseScaleName(scaleStr_1);

            raiseScaleEffect.AddScale(scales_dict.SafeGet(scaleStr_1), (int)scalechange_value_1, lucky);
            (raiseScaleEffect as EventEffect).IsOptional = scaleBonus_1;

            // A converted value of zero counts as negative here, giving effectSign -1.
            def.effectSign = scalechange_value_1 > 0f ? 1 : -1;

            // Only the void variant carries the season flag, which is taken from whether the
            // definition name starts with "Season".
            if (raiseScaleEffect is RaiseScaleVoidEventEffect)
            {
                (raiseScaleEffect as RaiseScaleVoidEventEffect).Season = def.name.StartsWith("Season");
            }
        }
        if (hasScale_2)
        {
            // The second scale reads luck from the EventLogic component's eventDefinition rather
            // than from def. Its IsOptional assignment overwrites the one set for the first scale
            // on the same component.
            var lucky = instanceGo.GetComponent<EventLogic>().eventDefinition.IsLucky();
            lucky |= scalechange_value_2 < 0f;
            scalechange_value_2 = ConvertScaleEffect(scalechange_value_2);
            scaleStr_2 = ParseScaleName(scaleStr_2);
            raiseScaleEffect.AddScale(scales_dict.SafeGet(scaleStr_2), (int)scalechange_value_2, lucky);
            (raiseScaleEffect as EventEffect).IsOptional = scaleBonus_2;
        }
    }
}
