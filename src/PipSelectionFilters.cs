/*
 * Decides which pips an event may target. Each private FilterBy method returns true when a pip
 * must be rejected, and MatchesFilter runs them in turn behind an event-participation check,
 * stopping at the first rejection. ApplyFilters and GetAllFiltered run MatchesFilter over a list,
 * and a tag-link mode returns one matching pip together with its linked partner. GetPrettyName,
 * Icon and SpecificDefinition describe the filter by its first set definition in a fixed priority
 * order. TestAddConstraints changes a pip so it meets the set filters.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;

[Serializable]
public class PipSelectionFilters
{
    [Header("Filters")]
    public JobDefinition jobDefinition;
    public MorphDefinition morphDefinition;
    public VipDefinition vipDefinition;
    public ClassDefinition classDefinition;
    public bool nonVipOnly;
    public RaceDefinition raceDefinition;
    public CreatureSpecialStateDefinition withCSS;
    public Alignment withAnyCSS;
    /// <summary>
    /// isChild keeps only children and noChildren drops them; FilterByChild checks both, so setting
    /// both rejects every pip.
    /// </summary>
    public bool isChild = false;
    public bool noChildren = false;
    public bool noProfession;
    public PipStateType pipState;
    public DeathType deathType;
    public TraitDefinition[] onlyWithTags;
    public LabelDefinition onlyWithTagLink;
    /// <summary>
    /// Minimum turnsElapsed a matching tag link needs; 0 accepts a link of any age.
    /// </summary>
    public int onlyWithTagLinkTurns;
    /// <summary>
    /// Pips pass only with daysInVillage at or above this; the default 0 lets through any pip with
    /// a non-negative count.
    /// </summary>
    public int onlyIfInVillageForTurns;
    /// <summary>
    /// These two flags choose which side of the tag link FilterByTagLink accepts; with neither set,
    /// ApplyFilters switches to its pair mode.
    /// </summary>
    public bool getOnlyActorForTagLink;
    public bool getOnlyPassiveForTagLink;
    public bool getOnlyFirstForTagLink; 
    public bool anyRace;
    public bool anyProfession;
    public bool anyClass;
    /// <summary>
    /// inverted flips the result of the job, morph, race, VIP, special state and tag filters, but
    /// not the state, class, child, tag-link or village checks.
    /// </summary>
    public bool inverted;
    /// <summary>
    /// Only read by GetPrettyName, to pick the German plural suffix for a special state name.
    /// </summary>
    public bool plural;

    // for the pip state type (shouldn't be local)
    public enum PipStateType
    {
        Any,
        Working,
        Free,
        Dead,
        Movable
    }

    /// <summary>
    /// Returns a name from the first set criterion in the order dead state, job, any profession,
    /// VIP, race, class, special state, first tag, tag link, or an empty string when none is set.
    /// </summary>
    public string GetPrettyName(bool forceNoColor = false)
    {
        if (pipState == PipStateType.Dead)
            return LocalizationEngine.GetText("pip_filters_dead");

        if (pipState == PipStateType.Dead)
            return LocalizationEngine.GetText("pip_filters_dead");

        if (jobDefinition != null)
        {
            return jobDefinition.GetPrettyName(forceNoColor);
        }
        if (anyProfession)
        {
            return LocalizationEngine.GetText("pip_filters_any_job");
        }
        if (vipDefinition != null)
        {
            return vipDefinition.GetPrettyName(forceNoColor);
        }
        if (raceDefinition != null)
        {
            return raceDefinition.GetPrettyName(forceNoColor);
        }
        if (classDefinition != null)
        {
            return classDefinition.GetPrettyName(forceNoColor);
        }
        if (withCSS != null)
        {
            string str = withCSS.GetPrettyName(forceNoColor);
            // In German a suffix is appended in the special-state color: "e" when plural, "er"
            // otherwise.
            if (OConfig.Instance.LanguageID == LanguageID.German)
            {
                if (plural)
                    str += ColorHelper.Colorize("e", GameDefinitionType.CSSDefinition);
                else
                    str += ColorHelper.Colorize("er", GameDefinitionType.CSSDefinition);
            }
            return str;
        }
        // Only the first tag names the filter, even when several are listed.
        if (onlyWithTags.HasElements())
        {
            return onlyWithTags[0].GetPrettyName(forceNoColor);
        }
        if (onlyWithTagLink != null)
        {
            // The actor flag picks the active name; every other case falls back to the passive
            // name.
            if (getOnlyActorForTagLink)
                return onlyWithTagLink.GetActiveName();
            else if (getOnlyPassiveForTagLink)
                return onlyWithTagLink.GetPassiveName();
            return onlyWithTagLink.GetPassiveName();
        }
        return string.Empty;

    }

    public Sprite Icon
    {
        get {
            // Icon follows the same priority as GetPrettyName, except that any profession has no
            // icon of its own; it returns null when nothing is set.
            if (pipState == PipStateType.Dead)
                return SpritesHandler.Instance.pipDeadIcon;

            if (jobDefinition != null)
            {
                return jobDefinition.SpecificIcon;
            }
            if (vipDefinition != null)
            {
                return vipDefinition.SpecificIcon;
            }
            if (raceDefinition != null)
            {
                return raceDefinition.SpecificIcon;
            }
            if (classDefinition != null)
            {
                return classDefinition.SpecificIcon;
            }
            if (withCSS != null)
            {
                return withCSS.SpecificIcon;
            }
            if (onlyWithTags.HasElements())
            {
                return onlyWithTags[0].SpecificIcon;
            }
            if (onlyWithTagLink != null)
            {
                return onlyWithTagLink.SpecificIcon;
            }
            return null;
        }
    
    }


    public GameElementDefinition SpecificDefinition
    {
        get
        {
            // Unlike the name and icon, this ignores the dead state and returns the first set
            // definition from job down to tag link, or null.
            if (jobDefinition != null)
            {
                return jobDefinition;
            }
            if (vipDefinition != null)
            {
                return vipDefinition;
            }
            if (raceDefinition != null)
            {
                return raceDefinition;
            }
            if (classDefinition != null)
            {
                return classDefinition;
            }
            if (withCSS != null)
            {
                return withCSS;
            }
            if (onlyWithTags.HasElements())
            {
                return onlyWithTags[0];
            }
            if (onlyWithTagLink != null)
            {
                return onlyWithTagLink;
            }
            return null;
        }

    }
    public List<Pipo> ApplyFilters(List<Pipo> list, bool targetEverybody = false)
    {
        List<Pipo> finalList = new List<Pipo>();
        // for tag links we shouldn't look for a tag in the actor
        
        if (onlyWithTagLink != null && !getOnlyActorForTagLink && !getOnlyPassiveForTagLink)
        {
            // find first
            for (int i = 0; i < list.Count; i++)
            {
                var pip = list[i];
                if (MatchesFilter(pip, targetEverybody: targetEverybody))
                {
                    finalList.Add(pip);
                    // FirstOrDefault uses the same label, side, turn and participation checks as
                    // FilterByTagLink.
                    var tagLink = pip.saveData.tagLinks.FirstOrDefault(x => x.labelId == onlyWithTagLink.ID
                        && x.isTarget == true
                        && x.CanOtherParticipateInEvents
                        && x.turnsElapsed >= onlyWithTagLinkTurns);
                    // The partner comes from the pip's link, not from list, and is added right
                    // after the pip.
                    finalList.Add(tagLink.Other);
                    break;
                }
            }
        }
        else
        {
            // Normal mode keeps every pip that passes MatchesFilter, in list order.
            for (int i = 0; i < list.Count; i++)
            {
                var pip = list[i];
                if (MatchesFilter(pip, targetEverybody: targetEverybody))
                {
                    finalList.Add(pip);
                }
            }
        }
        return finalList;
    }

    public bool MatchesFilter(Pipo p, bool targetEverybody = false)
    {
        // targetEverybody skips only the participation check; every other filter still applies.
        if(!targetEverybody && !CheckCanParticipateInEvent(p))
        {
            return false;
        }
        // Every FilterBy call below returns true to reject, so the first true one ends the check.
        if(FilterByStateType(p))
        {
            return false;
        }
        if(FilterByJobDefinition(p))
        {
            return false;
        }
        if (FilterByMorphDefinition(p))
        {
            return false;
        }
        if (FilterByRaceDefinition(p))
        {
            return false;
        }
        if (FilterByVipDefinition(p))
        {
            return false;
        }
        if (FilterByClass(p))
        {
            return false;
        }
        // The special-state test runs only when withCSS or withAnyCSS is set, so inverting it
        // cannot reject pips when neither is set.
        if (withCSS != null || withAnyCSS != Alignment.None)
        {
            // With inverted, pips carrying the state are rejected instead of those lacking it.
            if (inverted ? !FilterByCSS(p, targetEverybody) : FilterByCSS(p, targetEverybody))
            {
                return false;
            }
        }
        if(FilterByChild(p))
        {
            return false;
        }
        if (FilterByTag(p))
        {
            return false;
        }
        if (FilterByTagLink(p))
        {
            return false;
        }
        if (FilterByVillageTurns(p))
        {
            return false;
        }
        return true;
    }
    private bool FilterByStateType(Pipo p)
    {
        bool matches = false;
        // Any requires a living pip, Working a non-free pip with a working building, Free a free
        // pip, Dead a pip dead by deathType, and Movable one whose movements are not blocked.
        switch (pipState)
        {
            case PipStateType.Any:
                matches = p.IsAlive;
                break;
            case PipStateType.Working:
                matches = !p.Free && p.HasWorkingBuilding();
                break;
            case PipStateType.Free:
                matches = p.Free;
                break;
            case PipStateType.Dead:
                matches = p.IsDead(deathType);
                break;
            case PipStateType.Movable:
                matches = !p.AreMovementsBlocked();
                break;
        }
        return !matches;
    }
    private bool FilterByJobDefinition(Pipo p)
    {
        bool matches = false;
        // No job, anyProfession or noProfession means the job check passes every pip.
        if (jobDefinition == null && !anyProfession && !noProfession)
        {
            matches = true;
        }
        else
        {
            // Any one of the set criteria is enough; for example, anyProfession with a job set
            // accepts every professional pip whatever its job, and noProfession still excludes
            // VIPs.
            matches = (anyProfession && p.IsProfessional ||
                jobDefinition != null && p.jobDefinition == jobDefinition ||
                noProfession && p.IsNotProfessional && !p.IsVip);
            if (inverted) matches = !matches;
        }
        return !matches;
    }
    private bool FilterByMorphDefinition(Pipo p)
    {
        if (morphDefinition == null)
        {
            return false;
        }
        bool matches = p.MorphDefinition == morphDefinition;
        if (inverted) matches = !matches;
        return !matches;
    }
    private bool FilterByRaceDefinition(Pipo p)
    {
        if (raceDefinition == null)
        {
            return false;
        }
        bool matches = p.RaceDefinition == raceDefinition;
        if (inverted) matches = !matches;
        return !matches;
    }
    private bool FilterByVipDefinition(Pipo p)
    {
        // nonVipOnly rejects VIPs before, and regardless of, inverted.
        if(nonVipOnly && p.IsVip)
        {
            return true;
        }
        if (vipDefinition == null)
        {
            return false;
        }
        bool matches = p.VipDefinition == vipDefinition;
        if (inverted) matches = !matches;
        return !matches;
    }
    private bool FilterByClass(Pipo p)
    {
        // The class check passes every pip when no class is set and otherwise needs an exact
        // match; inverted does not apply here.
        if (classDefinition.IsNull())
            return false;
        else
            return p.ClassDefinition != classDefinition;
    }

    private bool CheckCanParticipateInEvent(Pipo p)
    {
        // A pip under any special state that blocks events is left out, unless that state is the
        // one withCSS asks for, so filters looking for that state can still find it.
        foreach (var state in p.specialStates)
        {
            if(state.cssDef.cannotParticipateInEvents && state.cssDef!= withCSS)
            {
                // stop right away
                return false;
            }
        }
        return true;
    }

    private bool FilterByCSS(Pipo p, bool targetEverybody = false)
    {
        // withAnyCSS takes precedence: when set, withCSS is not consulted here and any state of
        // that alignment passes.
        if (withAnyCSS != Alignment.None)
        {
            return !p.HasAnySpecialState(withAnyCSS);
        }
        if (withCSS == null)
        {
            return false;
        }

        bool hasIt = p.HasSpecialState(withCSS);
        return !hasIt;
    }
    private bool FilterByChild(Pipo p)
    {
        if (noChildren && p.IsChild)
        {
            return true;
        }
        if(isChild && !p.IsChild)
        {
            return true;
        }
        return false;
    }

    private bool FilterByTag(Pipo p)
    {
        bool elementFound = false;
        // With no tags listed the check passes; otherwise one matching tag is enough.
        if (!onlyWithTags.HasElements())
        {
            elementFound = true;
        }
        else
        {
            foreach (var trait in onlyWithTags)
            {
                if (p.HasTag(trait))
                {
                    elementFound = true;
                    break;
                }
            }
            if (inverted) elementFound = !elementFound;
        }

        return !elementFound;
    }
    private bool FilterByTagLink(Pipo p)
    {
        if (onlyWithTagLink == null)
        {
            return false;
        }
        bool elementFound = false;
        // The pip's own links are scanned, and the first one meeting the mode's conditions ends
        // the loop.
        for (int i = 0; i < p.saveData.tagLinks.Length; i++)
        {
            var tagLink = p.saveData.tagLinks[i];
            // Links with no label or no partner are logged and skipped rather than matched.
            if(tagLink.labelDef ==null)
            {
                Debug.LogError("Null label def for a Tag Link");
                continue;
            }
            if (tagLink.Other == null)
            {
                Debug.LogError("Null Other for a Tag Link");
                continue;
            }
            // Actor mode needs a link with isTarget true, passive mode one with isTarget false,
            // and the default mode also needs the partner able to join events; every mode needs
            // the label ID and turnsElapsed at or above onlyWithTagLinkTurns.
            if (getOnlyActorForTagLink)
            {
                if (tagLink.labelDef.ID == onlyWithTagLink.ID
                    && tagLink.isTarget == true
                    && tagLink.turnsElapsed >= onlyWithTagLinkTurns)
                {
                    elementFound = true;
                    break;
                }
            }
            else if (getOnlyPassiveForTagLink)
            {
                if (tagLink.labelDef.ID == onlyWithTagLink.ID
                   && tagLink.isTarget == false
                   && tagLink.turnsElapsed >= onlyWithTagLinkTurns)
                {
                    elementFound = true;
                    break;
                }
            }
            else
            {
                if (tagLink.labelDef.ID == onlyWithTagLink.ID
                    && tagLink.isTarget == true
                    && tagLink.CanOtherParticipateInEvents
                    && tagLink.turnsElapsed >= onlyWithTagLinkTurns)
                {
                    elementFound = true;
                    break;
                }
            }
        }

        return !elementFound;
    }
    private bool FilterByVillageTurns(Pipo p)
    {
        // Example: with onlyIfInVillageForTurns 3, a pip with daysInVillage 2 is rejected and one
        // with 3 passes.
        return !(p.saveData.daysInVillage >= onlyIfInVillageForTurns);
    }


    public List<Pipo> GetAllFiltered()
    {
        // Runs every pip through ApplyFilters with targetEverybody false, so the participation
        // check applies.
        List<Pipo> allPips = Game.I.pipsHandler.GetAllPips();
        return ApplyFilters(allPips);
    }

    /// <summary>
    /// Changes the given pip so it meets the set job, VIP, class, special state, tag and tag-link
    /// criteria; race, morph, state, child and village criteria are not applied.
    /// </summary>
    public void TestAddConstraints(Pipo pip)
    {
        if (jobDefinition != null)
        {
            pip.SetJob(jobDefinition);
        }
        if (vipDefinition != null)
        {
            pip.SetVIP(vipDefinition);
        }
        if (classDefinition != null)
        {
            pip.SetClass(classDefinition, null, refreshUI: false);
        }
        // withCSS wins over withAnyCSS; for an alignment alone a named state is added, CSS_Burning
        // for Bad and CSS_Happy for Good.
        if (withCSS != null)
        {
            pip.AddSpecialState(withCSS, -1, applyAddedEffects: false);
        }
        else if(withAnyCSS == Alignment.Bad)
        {
            pip.AddSpecialState("CSS_Burning", -1);
        }
        else if (withAnyCSS == Alignment.Good)
        {
            pip.AddSpecialState("CSS_Happy", -1);
        }
        if (onlyWithTags.HasElements())
        {
            foreach (var item in onlyWithTags)
            {
                // Label traits are added through the label's tag assignment, with its level and an
                // option chosen from each options subset when that subset is set.
                if (item is LabelTraitDefinition ltd)
                {
                    var tagAssignment = ltd.LabelDef.TagAssignment;
                    var level = tagAssignment.Level;
                    var option1 = tagAssignment.OptionsSubset.IsNull() ? null : tagAssignment.OptionsSubset.ChooseOne(true);
                    var option2 = tagAssignment.OptionsSubset2.IsNull() ? null : tagAssignment.OptionsSubset2.ChooseOne(true);
                    pip.AddTag(tagAssignment.Trait, level, option1, option2, ltd.LabelDef);
                }
                else
                {
                    pip.AddTag(item);
                }
            }
        }
        if (onlyWithTagLink != null)
        {
            // A new pip is spawned in a random building to act as the link partner.
            var other = Game.I.pipsHandler.SpawnNewPip(setInRandomBuilding: true);
            int linkLabelId = onlyWithTagLink.ID;

            // The tested pip gets the target side, which the default and actor modes of
            // FilterByTagLink require.
            TagLink tagLink = new TagLink()
            {
                labelId = linkLabelId,
                otherDef = GameDefinitionType.PipDefinition,
                otherId = other.GetUID(),
                isTarget = true
            };
            // At 50, the link passes FilterByTagLink whenever onlyWithTagLinkTurns is 50 or lower.
            tagLink.turnsElapsed = 50; // make sure it's valid from the start
            pip.AddTagLink(tagLink);

            // The mirrored link marks the partner as the passive side and points back at the
            // tested pip.
            tagLink = new TagLink()
            {
                labelId = linkLabelId,
                otherDef = GameDefinitionType.PipDefinition,
                otherId = pip.GetUID(),
                isTarget = false
            };
            tagLink.turnsElapsed = 50; // make sure it's valid from the start
            other.AddTagLink(tagLink, false);
        }
    }
}
