/*
 * Each class is one condition an event can require: CheckValidity reads live game state, mostly
 * through the Game.I handlers, returns whether the condition holds and puts a short failure reason
 * in errorStr, which every override first sets to empty so the out parameter is assigned on every
 * path. Text, TooltipText and Sprite turn the same settings into localized labels and icons.
 * TestAddConstraints overrides instead change the game so the condition will hold, by spawning
 * pips, granting resources or adding a special state. The three range constraints at the end treat
 * a bound of zero or less as absent.
 */
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Passes when at least number pips have died with DeathType.Death; with the default of 1, a single
/// such corpse is enough.
/// </summary>
public class HasCorpsesEventConstraint : EventConstraint
{
    public override Sprite Sprite { get { return SpritesHandler.Instance.pipDeadIcon; } }
    public int number = 1;

	public override bool CheckValidity(bool continuousState, out string errorStr)
	{
        errorStr = "";
        bool passed = Game.I.pipsHandler.HasAtLeastNDeadPips(this.number, DeathType.Death);
        if (!passed)
            errorStr = "Not enough dead Pips";

        return passed;
	}
    /// <summary>
    /// The required count is passed as the argument of the localized string, so the label shows the
    /// same number the check uses.
    /// </summary>
    public override string Text { get { return LocalizationEngine.GetText("constraint_corpses", number.ToString()); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_corpses", number.ToString()); } }
}

/// <summary>
/// Passes only when the current elder definition equals elderDef under ==, so any other elder fails
/// with an empty errorStr.
/// </summary>
public class HasElderEventConstraint : EventConstraint
{
    public ElderDefinition elderDef;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        if (Game.I == null) //needed for editor tests
            return true;

        return Game.I.elderDefinitionHandler.GetCurrentElderDefinition() == elderDef;
    }
    public override Sprite Sprite { get { return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.ElderDefinition); } }
    public override string Text { get { return LocalizationEngine.GetText("constraint_elder", elderDef.GetPrettyName(false)); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_elder", elderDef.GetPrettyName(false)); } }
}

/// <summary>
/// The result is the negation of HasBlockedTrait: the event is allowed only while blockedTrait is
/// not blocked.
/// </summary>
public class HasEventBlockerEventConstraint : EventConstraint
{
    public EventTrait blockedTrait;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        bool passed = !Game.I.eventController.HasBlockedTrait(blockedTrait);

        if (!passed)
            errorStr = "Has blocked trait  " + blockedTrait.name;

        return passed;
    }
    public override string Text { get { return blockedTrait.GetPrettyName(); } }
    public override Sprite Sprite { get { return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.EventDefinition); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("constraint_event_block", blockedTrait.GetPrettyName()); } }
}

/// <summary>
/// Passes if any existing out structure shares RequiredStructure's ID, so a different instance with
/// the same ID counts.
/// </summary>
public class HasOutStructureConstraint : EventConstraint
{
    public OutStructure RequiredStructure;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        // Returns on the first ID match; an empty enumeration falls through to the failure.
        foreach (OutStructure structure in Game.I.mapController.EnumerateOutStructures())
        {
            if (structure.ID == RequiredStructure.ID)
                return true;
        }
        errorStr = "No past structure";
        return false;
    }
    public override Sprite Sprite { get { return SpritesHandler.Instance.GetGeneralIcon("outstructure"); } }
    public override string Text { get { return LocalizationEngine.GetText("constraint_outstructure", RequiredStructure.name); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_outstructure", RequiredStructure.name); } }
}

public class HasPastEventEventConstraint : EventConstraint
{
	/// <summary>
	/// Names are matched against EventDefinition.name with exact, case-sensitive string equality.
	/// </summary>
	public string[] anyPastEventNames;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        List<EventDefinition> pastEvents = Game.I.eventController.GetPastEvents();

        // This passes as soon as any one of the listed events has happened. With no match, or an
        // empty list, the check fails.
        foreach (string eventName in anyPastEventNames)
        {
            // Every listed name is compared with every past event, so the cost grows with both
            // lengths.
            foreach (EventDefinition pastEvent in pastEvents)
            {
                if (pastEvent.name == eventName)
                {
                    return true;
                }
            }
        }

        errorStr = "No past event";
        return false;
    }
    public override Sprite Sprite { get { return SpritesHandler.Instance.GetGeneralIcon("event_past"); } }
    /// <summary>
    /// Only the first listed name is shown, so this label throws on an empty array.
    /// </summary>
    public override string Text { get { return LocalizationEngine.GetText("constraint_event_past", anyPastEventNames[0]); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_event_past", anyPastEventNames[0]); } }
}

/// <summary>
/// mustHaveIt flips the meaning: true requires at least one past event carrying eventTrait, false
/// requires that none does.
/// </summary>
public class HasPastEventOfTagEventConstraint : EventConstraint
{
	public bool mustHaveIt = true;
	public EventTrait eventTrait;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        // Reads past events through EventController.Instance rather than Game.I.
        List<EventDefinition> pastEvents = EventController.Instance.GetPastEvents();

        bool found = false;
        foreach (EventDefinition pastEvent in pastEvents)
        {
            // Null entries in the past-event list are skipped instead of failing the check.
            if (pastEvent != null && pastEvent.HasTrait(eventTrait))
            {
                found = true;
                break;
            }
        }

        // For example, with a matching past event and mustHaveIt false, found is true, valid is
        // false and the error reads "Has trait".
        bool valid = (found == mustHaveIt);

        if (!valid)
        {
            if (mustHaveIt)
                errorStr = "Does not have trait " + eventTrait.name;
            else
                errorStr = "Has trait " + eventTrait.name;
        }

        return valid;
    }
    public override Sprite Sprite { get { return SpritesHandler.Instance.GetGeneralIcon("event_past"); } }
    public override string Text { get { return LocalizationEngine.GetText("constraint_event_past", eventTrait.GetPrettyName()); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_event_past", eventTrait.GetPrettyName()); } }
}

/// <summary>
/// Counts the pips that pipFilters selects; the count must be at least minNumber and, when
/// maxNumber is positive, at most maxNumber.
/// </summary>
public class HasPipsEventConstraint : EventConstraint
{
	public int minNumber = 1;
	public int maxNumber;
	public PipSelectionFilters pipFilters = new PipSelectionFilters();

    /// <summary>
    /// Setup spawns new pips until the workable count reaches minNumber; with minNumber 3 and one
    /// workable pip, two are spawned, and a zero or negative diff spawns none.
    /// </summary>
    public override bool TestAddConstraints()
    {
        int diff = minNumber - Game.I.pipsHandler.NWorkablePips;
        for (int i = 0; i < diff; i++)
        {
            Game.I.pipsHandler.SpawnNewPip();
        }

        //force existing pips to have that constraint for testing purposes
        List<Pipo> allAlive = Game.I.pipsHandler.GetAllAliveAdultPips();

        // The loop runs over chosen.Count rather than minNumber, so it uses however many pips the
        // selection returned.
        var chosen = RandomUtilities.RouletteSelectNonRepeating(minNumber, allAlive);

        for (int i = 0; i < chosen.Count; i++)
        {
            Pipo pipo = chosen[i];
            pipFilters.TestAddConstraints(pipo);
        }

        return true;
    }

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";

        // The upper bound is checked first; with minNumber 2 and maxNumber 4, five matching pips
        // fail as too many, one fails as too few, three pass.
        int nFiltered = pipFilters.GetAllFiltered().Count;
        if (maxNumber > 0 && nFiltered > maxNumber)
        {
            errorStr = "Has too many pips with filter " + pipFilters.GetPrettyName();
            return false;
        }

        bool passed = nFiltered >= minNumber;
        if (!passed)
            errorStr = "Has too few pips with filter " + pipFilters.GetPrettyName();

        return passed;
    }
    public override Sprite Sprite
    {
        get
        {
            return PipConstraintSprite(pipFilters);
        }
    }

    /// <summary>
    /// Picks the icon by the first filter that is set, in the order special state, VIP definition,
    /// non-empty tag list, then the plain pip icon.
    /// </summary>
    public static Sprite PipConstraintSprite(PipSelectionFilters pipFilters)
    {
        if (pipFilters.withCSS != null)
        {
            return pipFilters.withCSS.Icon;
        }
        else if (pipFilters.vipDefinition != null)
        {
            return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.VIPDefinition);
        }
        else if (pipFilters.onlyWithTags != null && pipFilters.onlyWithTags.Length != 0)
        {
            return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.LabelDefinition);
        }
        else
        {
            return SpritesHandler.Instance.GetGameDefinitionSprite(GameDefinitionType.PipDefinition);
        }
    }
    public override string Text { get { return PipConstraintText(minNumber, maxNumber, pipFilters); } }
	public override string TooltipText { get { return PipConstraintTooltipText(minNumber, maxNumber, pipFilters); } }
	/// <summary>
	/// Uses the same priority as the icon and clamps the shown count to at least 1, so a minNumber
	/// of 0 reads as 1; only the first tag is named, and with no filter set the text is empty.
	/// </summary>
	public static string PipConstraintText(int minNumber, int maxNumber, PipSelectionFilters pipFilters)
	{
		if (pipFilters.withCSS != null)
			return LocalizationEngine.GetText("constraint_pips_css", Mathf.Max(1, minNumber).ToString(), pipFilters.withCSS.GetPrettyName());
		else if (pipFilters.vipDefinition != null)
			return LocalizationEngine.GetText("constraint_pips_vip", Mathf.Max(1, minNumber).ToString(), pipFilters.vipDefinition.GetPrettyName());
		else if (pipFilters.onlyWithTags != null && pipFilters.onlyWithTags.Length != 0)
			return LocalizationEngine.GetText("constraint_pips_tag", Mathf.Max(1, minNumber).ToString(), pipFilters.onlyWithTags[0].GetPrettyName());
		else
			return string.Empty;
	}
	/// <summary>
	/// Unlike the short text, the fallback here has its own key and shows minNumber unclamped, so 0
	/// appears as 0.
	/// </summary>
	public static string PipConstraintTooltipText(int minNumber, int maxNumber, PipSelectionFilters pipFilters)
    {
        if (pipFilters.withCSS != null)
            return LocalizationEngine.GetText("tp_constraint_pips_css", Mathf.Max(1, minNumber).ToString(), pipFilters.withCSS.GetPrettyName());
        else if (pipFilters.vipDefinition != null)
            return LocalizationEngine.GetText("tp_constraint_pips_vip", Mathf.Max(1, minNumber).ToString(), pipFilters.vipDefinition.GetPrettyName());
        else if (pipFilters.onlyWithTags != null && pipFilters.onlyWithTags.Length != 0)
            return LocalizationEngine.GetText("tp_constraint_pips_tag", Mathf.Max(1, minNumber).ToString(), pipFilters.onlyWithTags[0].GetPrettyName());
        else
            return LocalizationEngine.GetText("tp_constraint_pips", minNumber.ToString());
    }
}

/// <summary>
/// Passes when the research handler reports knowledge of BuildingDef; the error names the
/// building's asset name.
/// </summary>
public class HasResearchedBuilding : EventConstraint
{
	public BuildingDefinition BuildingDef;

	public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        bool passed = Game.I.researchHandler.HasKnowledgeOf(this.BuildingDef);

        if (!passed)
            errorStr = "Not researched " + BuildingDef.name;

        return passed;
	}
}

public class HasResearchOnEventConstraint : EventConstraint
{
	public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        // Both parts must hold: something is being researched and not all buildings have been
        // discovered.
        bool validity = Game.I.researchHandler.IsCurrentlyResearchingSomething() && !Game.I.researchHandler.HasDiscoveredAllBuildings();

        if (!validity)
            errorStr = "Not researching";

        return validity;
	}
    public override Sprite Sprite { get { return SpritesHandler.Instance.researchIcon; } }
    public override string Text
    {
        get { return LocalizationEngine.GetText("constraint_research"); }
    }

    public override string TooltipText
    {
        get { return LocalizationEngine.GetText("tp_constraint_research"); }
    }
}

public class HasResourcesEventConstraint : EventConstraint
{
	public ResourceType resType;
	public int resValue;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";

        if (Game.I == null) //needed for editor tests
            return true;

        // Whether the stock is enough is left to the resources handler's Has check with the same
        // type and amount.
        if (!Game.I.resourcesHandler.Has(resType, resValue))
        {
            errorStr = "Not enough " + resType.name;
            return false;
        }
        return true;
    }

    public override bool TestAddConstraints()
    {
        // Grants exactly resValue of resType before running the base setup, so the check above can
        // then pass.
        Game.I.resourcesHandler.AddCheatResource(new Resource(resType, resValue));
        return base.TestAddConstraints();
    }

    public override Sprite Sprite { get { return resType.sprite; } }
	public override string Text { get { return LocalizationEngine.GetText("constraint_resources", resType.GetPrettyName(), resValue.ToString()); } }
	public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_resources", resType.GetPrettyName(), resValue.ToString()); } }
}

public class HasSameAnimSelectionEventConstraint : EventConstraint
{
	public override bool CheckValidity(bool continuousState, out string errorStr)
	{
		errorStr = "";
		// Only ongoing checks, where continuousState is true, are tested; the first check always
		// passes.
		if (!continuousState)
			return true;

		// Requires a StartSequenceGeneralAnimation on the same GameObject, whose current
		// selections decide the result.
		bool valid = GetComponent<StartSequenceGeneralAnimation>().StillHasCorrectSelections();
		if (!valid)
			errorStr = "Same selection unavailable";

		return valid;
	}
}

public class HasSeasonEventConstraint : EventConstraint
{
	public Season season;
    public override Sprite Sprite { get { return SpritesHandler.Instance.GetGeneralIcon("season"); } }
    public override bool CheckValidity(bool continuousState, out string errorStr)
	{
        errorStr = "";
        // The static test switch skips the season check entirely.
        if (EventController.TEST_IGNORE_SEASONS)
			return true;

        if (!Game.I.yearController.IsSeason(season))
        {
            errorStr = "Season is wrong";
            return false;
        }
        return true;
    }
    public override string Text { get { return LocalizationEngine.GetText("constraint_season", YearController.SeasonName(season)); } }
    public override string TooltipText { get { return LocalizationEngine.GetText("tp_constraint_season", YearController.SeasonName(season)); } }
}

public class HasSeenGameDef : EventConstraint
{
    public GameElementDefinition GDef;

    /// <summary>
    /// Setup acts only for special-state definitions, giving the state to one random living adult
    /// pip; other definition types change nothing and still return true.
    /// </summary>
    public override bool TestAddConstraints()
    {
        if (GDef.DefType == GameDefinitionType.CSSDefinition)
        {
            RandomUtilities.ChooseOne(Game.I.pipsHandler.GetAllAliveAdultPips()).AddSpecialState(GDef as CreatureSpecialStateDefinition);
        }

        return true;
    }

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        // Whether the definition was seen is decided by IsSeenThisGame, so the result is scoped to
        // the current game.
        bool seen = GDef.IsSeenThisGame();

        if (!seen)
            errorStr = "Not seen " + GDef.name;

        return seen;
    }
}

public class HasUnlockedDefinitionEventConstraint : EventConstraint
{
    public GameElementDefinition Definition;

    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = string.Empty;

        if( Definition.IsUnlocked() )
        {
            return true;
        }

        // The message uses Definition.Name, where the other constraints use the asset's lowercase
        // name.
        errorStr = Definition.Name + " is locked";
        return false;
    }
}

public class ResearchTierEventConstraint : EventConstraint
{
	public int minTier;
	public int maxTier;

    /// <summary>
    /// With minTier 2 and maxTier 0, tier 5 passes because the upper bound is off; with maxTier 4,
    /// tier 5 fails as "Unlocked tier 5 (2-4)".
    /// </summary>
    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        bool valid = true;
        int unlockedTier = Game.I.researchHandler.CurrentMaxUnlockedTier;
        // The &= steps combine the bounds, so both enabled bounds must hold for the result to stay
        // true.
        if (minTier > 0)
            valid &= unlockedTier >= minTier;
        if (maxTier > 0)
            valid &= unlockedTier <= maxTier;

        if (!valid)
            errorStr = string.Format("Unlocked tier {0} ({1}-{2})", unlockedTier, minTier, maxTier);

        return valid;
	}
}

public class TurnEventConstraint : EventConstraint
{
	public int minTurn;
	public int maxTurn;

    /// <summary>
    /// Compares the static Game.CurrentDay with the bounds; minTurn 10 and maxTurn 0 allow day 10
    /// and every later day.
    /// </summary>
    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        bool valid = true;
        int turn = Game.CurrentDay;
        if (minTurn > 0)
            valid &= turn >= minTurn;
        if (maxTurn > 0)
            valid &= turn <= maxTurn;

        if (!valid)
            errorStr = string.Format("Turn {0} ({1}-{2})", turn, minTurn, maxTurn);

        return valid;
	}
}

public class VillageSizeEventConstraint : EventConstraint
{
	public int minSize;
	public int maxSize;

    /// <summary>
    /// Village size is the count of existing buildings; minSize 3 and maxSize 5 reject two or six
    /// buildings.
    /// </summary>
    public override bool CheckValidity(bool continuousState, out string errorStr)
    {
        errorStr = "";
        bool valid = true;
        int nBuildings = Game.I.buildingsHandler.NExistingBuildings;
        if (minSize > 0)
            valid &= nBuildings >= minSize;
        if (maxSize > 0)
            valid &= nBuildings <= maxSize;

        if (!valid)
            errorStr = string.Format("Village size {0} ({1}-{2})", nBuildings, minSize, maxSize);

        return valid;
	}
}
