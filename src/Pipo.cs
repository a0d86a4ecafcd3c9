using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A villager: a worker with its job (profession), class, race, morph (child or adult) and VIP
/// definitions, whose traits add to its own. It lives in a dwelling (homeBuilding), eats its
/// race's food, grows up after its childhood turns and can have children in its dwelling.
/// </summary>
public class Pipo : Worker
{
    public JobDefinition jobDefinition;

    private ClassDefinition classDefinition;
    private RaceDefinition raceDefinition;
    private MorphDefinition morphDefinition;
    private VipDefinition vipDefinition;

    public ClassDefinition ClassDefinition
    {
        get { return classDefinition; }
    }

    public RaceDefinition RaceDefinition
    {
        get { return raceDefinition; }
    }

    public MorphDefinition MorphDefinition
    {
        get { return morphDefinition; }
    }

    public VipDefinition VipDefinition
    {
        get { return vipDefinition; }
    }

    #region Definitions

    public void SetJob(JobDefinition job)
    {
        jobDefinition = job;
        saveData.jobDefID = job != null ? job.ID : 0;
        MustRecomputeFood = true;
    }

    /// <summary>
    /// Gives the villager a class; source is what gave it (a building, an event), if anything.
    /// </summary>
    public void SetClass(ClassDefinition classDef, GameElementDefinition source = null, bool refreshUI = true)
    {
        classDefinition = classDef;
        saveData.classDefID = classDef != null ? classDef.ID : 0;
        MustRecomputeFood = true;
        if (refreshUI)
        {
            RefreshTraitsUI();
        }
    }

    public void SetVIP(VipDefinition vip)
    {
        vipDefinition = vip;
        saveData.vipDefID = vip != null ? vip.ID : 0;
        MustRecomputeFood = true;
    }

    public void SetRace(RaceDefinition race)
    {
        raceDefinition = race;
        saveData.raceDefID = race != null ? race.ID : 0;
        if (race != null && race.morph != null && morphDefinition == null)
        {
            SetMorph(race.morph);
        }
        MustRecomputeFood = true;
    }

    public void SetMorph(MorphDefinition morph)
    {
        morphDefinition = morph;
        saveData.morphDefID = morph != null ? morph.ID : 0;
        MustRecomputeFood = true;
    }

    public bool IsProfessional
    {
        get { return jobDefinition != null; }
    }

    public bool IsNotProfessional
    {
        get { return jobDefinition == null; }
    }

    public bool IsVip
    {
        get { return vipDefinition != null; }
    }

    /// <summary>
    /// A child until its childhood turns have passed (villagers born in the village).
    /// </summary>
    public override bool IsChild
    {
        get { return saveData.childTurnsLeft > 0; }
    }

    /// <summary>
    /// Can take on any action that needs no profession (building, repairing, special actions).
    /// </summary>
    public bool IsHandyman
    {
        get { return IsAdult && !IsVip && IsWorkable(); }
    }

    /// <summary>
    /// Takes part in the village's defence.
    /// </summary>
    public bool IsDefender
    {
        get { return IsAlive && IsAdult && !IsVip; }
    }

    protected override ResourceType BaseFood
    {
        get
        {
            if (raceDefinition != null && raceDefinition.NoFood)
            {
                return null;
            }
            if (raceDefinition != null && raceDefinition.DietBaseFood != null)
            {
                return raceDefinition.DietBaseFood;
            }
            return null;
        }
    }

    public override bool NeedsFood
    {
        get { return base.NeedsFood && (raceDefinition == null || !raceDefinition.NoFood); }
    }

    public override List<ParameterizedTrait> GetAllTraits()
    {
        List<ParameterizedTrait> all = base.GetAllTraits();
        AddTraitsOf(all, raceDefinition);
        AddTraitsOf(all, morphDefinition);
        AddTraitsOf(all, classDefinition);
        AddTraitsOf(all, jobDefinition);
        AddTraitsOf(all, vipDefinition);
        return all;
    }

    private static void AddTraitsOf(List<ParameterizedTrait> all, GameElementDefinition def)
    {
        if (def != null)
        {
            all.AddRange(def.AllTraits.r);
        }
    }

    private IEnumerable<SubPipDefinition> SubDefinitions
    {
        get
        {
            if (raceDefinition != null) yield return raceDefinition;
            if (morphDefinition != null) yield return morphDefinition;
            if (classDefinition != null) yield return classDefinition;
            if (jobDefinition != null) yield return jobDefinition;
            if (vipDefinition != null) yield return vipDefinition;
        }
    }

    /// <summary>
    /// How much the villager counts when working at the building: the best skill level among its
    /// parts skilled in it, 1 otherwise.
    /// </summary>
    public int SkillLevel(Building building)
    {
        int level = 1;
        foreach (var def in SubDefinitions)
        {
            if (def.IsSkilledIn(building))
            {
                level = Mathf.Max(level, def.SkillLevel);
            }
        }
        return level;
    }

    #endregion

    #region Work

    public override bool IsWorkable()
    {
        return base.IsWorkable() && IsAdult;
    }

    /// <summary>
    /// It may work at the building: a professional building needs its profession (unless a trait
    /// says otherwise), and a trait may forbid a building.
    /// </summary>
    public bool CanWorkInside(Building building)
    {
        if (building == null || !IsWorkable())
        {
            return false;
        }
        List<ParameterizedTrait> traits = GetAllTraits();
        for (int i = 0; i < traits.Count; i++)
        {
            if (traits[i].BonusCannotWorkIn(building))
            {
                return false;
            }
        }
        for (int i = 0; i < traits.Count; i++)
        {
            if (traits[i].BonusCanWorkIn(building))
            {
                return true;
            }
        }
        BuildingDefinition def = building.definition;
        if (def.IsProfessional && def.jobDefinition != null)
        {
            return jobDefinition == def.jobDefinition;
        }
        return true;
    }

    /// <summary>
    /// It may have children in the dwelling: an adult of a race that reproduces, and of the
    /// dwelling's race when that race does not mix.
    /// </summary>
    public bool CanProcreateInside(Building building)
    {
        if (!IsAlive || IsChild || building == null)
        {
            return false;
        }
        if (raceDefinition != null && raceDefinition.NoReproduction)
        {
            return false;
        }
        BuildingDwelling dwelling = building as BuildingDwelling;
        if (dwelling != null && dwelling.DwellingRace != null && raceDefinition != null && dwelling.DwellingRace != raceDefinition)
        {
            if (dwelling.DwellingRace.NoMixRace || raceDefinition.NoMixRace)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// A VIP does not train while hungry.
    /// </summary>
    public bool CannotWorkDueToPicky()
    {
        return IsVip && HasSpecialState(Game.I.specialStatesHandler.HungryCSS);
    }

    /// <summary>
    /// It is held by an action (as a worker or target of a special action) rather than plain use.
    /// </summary>
    public bool HasActionOccupying
    {
        get { return !_isFree && OccupiedAction != WorkAction.NONE && OccupiedAction != WorkAction.Use; }
    }

    #endregion

    #region Events

    public override void CheckEventReaction(EventDefinition eventDef)
    {
        if (eventDef == null || !IsAlive)
        {
            return;
        }
        List<ParameterizedTrait> traits = GetAllTraits();
        for (int i = 0; i < traits.Count; i++)
        {
            if (traits[i].RepelsEvent(eventDef) || traits[i].ImmuneToEvent(eventDef))
            {
                ShowIcon("immune");
                return;
            }
        }
    }

    /// <summary>
    /// After an event's animation: it goes back to its normal self.
    /// </summary>
    public void RestoreAfterEvent()
    {
        StayOutside(false);
        StopSpeaking();
        HideIcon("event");
    }

    #endregion

    #region Turns

    public override void OnNewDay()
    {
        base.OnNewDay();
        if (!IsAlive)
        {
            return;
        }
        if (saveData.childTurnsLeft > 0)
        {
            saveData.childTurnsLeft--;
            if (saveData.childTurnsLeft == 0 && raceDefinition != null && raceDefinition.morph != null)
            {
                SetMorph(raceDefinition.morph);
            }
        }
    }

    public override void ReadSaveData(List<MapTerrain> terrains)
    {
        base.ReadSaveData(terrains);
        jobDefinition = FindDef<JobDefinition>(saveData.jobDefID);
        classDefinition = FindDef<ClassDefinition>(saveData.classDefID);
        raceDefinition = FindDef<RaceDefinition>(saveData.raceDefID);
        morphDefinition = FindDef<MorphDefinition>(saveData.morphDefID);
        vipDefinition = FindDef<VipDefinition>(saveData.vipDefID);
        MustRecomputeFood = true;
    }

    private static T FindDef<T>(int id) where T : GameElementDefinition
    {
        if (id == 0)
        {
            return null;
        }
        return DefinitionsHelper.GetAllDefinitions<T>().FirstOrDefault(x => x.ID == id);
    }

    #endregion
}
