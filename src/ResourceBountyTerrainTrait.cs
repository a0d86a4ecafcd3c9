/*
 * Terrain trait that raises the maximum bonus for buildings matched by buildingFilters or for
 * resources matched by resourceFilters, and builds its own name, description and icon. The global
 * multiplier setting decides whether BountyValue scales or is added to the value, and it selects
 * the "_mult" text keys.
 */
using UnityEngine;

using Cat.Localization;

/// <summary>
/// Gives a bonus to certain resources in certain conditions.
/// </summary>
public class ResourceBountyTerrainTrait : ValuedTerrainTrait
{
    [Header("Bounty")]
    public BountyMode BountyMode;	
    public int BountyValue = 1;

    public bool IsCreatureBounty;
    public CreatureDefinition creatureDef;
    /// <summary> Filters defining the products to which the bounty is applied. </summary>
    public ResourceSelectionFilters resourceFilters;
    /// <summary> Filters defining the buildings to which the bounty is applied. </summary>
    public BuildingSelectionFilters buildingFilters;

    public static bool percent => GConfig.I.bonusesAreMultipliers;

    public override float CustomShownValue
    {
        get
        {
            // With no creature set, multiplier mode shows 1 + BountyValue * 0.5; for example,
            // BountyValue 2 shows 2.0.
            if (ObjectUtils.IsNull(creatureDef) && percent)
            {
                return 1 + (BountyValue * 0.5f);
            }

            // Otherwise shows the count of creatureDef creatures on the cached terrain, or 0 when
            // no terrain is cached.
            return MapTerrain.cachedTerrain != null ? MapTerrain.cachedTerrain.NCreaturesOfDef(creatureDef) : 0;
        }
    }

    /// <summary>
    /// Add extra resource bonus if the filter defining BountyResource applies to resourceType.
    /// </summary>
    /// <param name="bDef"></param>
    /// <param name="resType"></param>
    /// <param name="value"></param>
    public override void FilterResourceMaxParametricBonus(BuildingDefinition bDef, ResourceType resType, ref float value)
    {
        // Creature bounties only change the shown text, never the bonus.
        if (IsCreatureBounty)
        {
            return;
        }

        // Building mode tests only the building definition and ignores resType; it returns whether
        // or not the filter matched.
        if (BountyMode == BountyMode.Building)
        {


            if (buildingFilters.MatchesFilter(bDef))
            {
                if (percent)
                {
                    // A zero value is raised to 1 before scaling: with BountyValue 3, 0 becomes 1
                    // * 1.5 = 1.5.
                    if (value == 0)
                    {
                        value = 1;
                    }
                    value = value * (BountyValue * 50 / 100f);

                }

                else
                {
                    value += BountyValue;

                }
            }

            return;
        }

        // Resource mode tests only the resource type under the same rule; in additive mode with
        // BountyValue 1, a value of 2 becomes 3.
        if (resourceFilters.MatchesFilters(resType))
        {
            if (percent)
            {
                if (value == 0)
                {
                    value = 1;
                }
                value = value * (BountyValue * 50 / 100f);

            }

            else
            {
                value += BountyValue;
            }
        }
    }

    public override string CreatePrettyName()
    {
        string targetName;
        string key;

        if (BountyMode == BountyMode.Building)
        {
            // Get products prettyname
            targetName = buildingFilters.GetPrettyName(false,false, false);

            // Append suffix
            key = "buildingbounty_terraintrait";
        }
        else
        {

            // Get products prettyname
            targetName = ObjectUtils.NotNull(creatureDef) ?creatureDef.GetPrettyName(): resourceFilters.GetPrettyName();

            // Append suffix


            key = IsCreatureBounty ? "creaturebounty_terraintrait" : "resourcebounty_terraintrait";
        }

        // Creature keys never take the multiplier suffix.
        if (!IsCreatureBounty && percent)
        {
            key += "_mult";

        }

        // The text gets the target name and the shown value to one decimal place.
        return LocalizationEngine.GetText(TextSuffix + key, new string[] { targetName, CustomShownValue.ToString("F1") });
    }

    public override string GetDescription()
    {
        string targetName;
        string key;

        if (BountyMode == BountyMode.Building)
        {
            // Get products prettyname
            targetName = buildingFilters.GetPrettyName(false,false, false);

            // Append suffix
            key = "buildingbounty_terraintrait";
        }
            else
            {
            // Get products prettyname
            targetName = ObjectUtils.NotNull(creatureDef) ? creatureDef.GetPrettyName() : resourceFilters.GetPrettyName();

            // Append suffix


            key = IsCreatureBounty ? "creaturebounty_terraintrait" : "resourcebounty_terraintrait";

 }

        if (!IsCreatureBounty && percent)
        {
            key += "_mult";

        }

        // Uses the same key as the pretty name, with a "desc_" prefix.
        return LocalizationEngine.GetText("desc_"+ TextSuffix + key, new string[] { targetName, CustomShownValue.ToString("F1") });

    }

    public override Sprite SpecificIcon
    {
        get
        {
            // The icon follows the naming order: building filters, then creatureDef when set, then
            // resource filters.
            if(BountyMode == BountyMode.Building) { return buildingFilters.Icon; }
            if (ObjectUtils.NotNull(creatureDef)) { return creatureDef.SpecificIcon; }
            return resourceFilters.Icon;
        }
    }
}
