using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The villagers of the village (Game.I.pipsHandler, also MonoSingleton&lt;PipsHandler&gt;.I): lists and
/// counts of them by state (alive, adult, child, workable, free, busy, dead), the search for a
/// villager that can work at a building, and new villagers.
/// </summary>
public class PipsHandler : MonoSingleton<PipsHandler>
{
    private readonly List<Pipo> aliveCache = new List<Pipo>();

    private static CreaturesHandler Creatures
    {
        get { return Game.I.creaturesHandler; }
    }

    #region Lists

    /// <summary>
    /// Every villager, the dead ones included (their corpses are still in the village).
    /// </summary>
    public List<Pipo> GetAllPips()
    {
        List<Pipo> list = new List<Pipo>();
        foreach (var c in Creatures.GetAllCreatures())
        {
            if (c is Pipo p)
            {
                list.Add(p);
            }
        }
        return list;
    }

    /// <summary>
    /// The living villagers. The list is shared: read it, do not keep it.
    /// </summary>
    public List<Pipo> GetAllAlivePips_NoAlloc()
    {
        aliveCache.Clear();
        foreach (var c in Creatures.GetAllCreatures())
        {
            if (c is Pipo p && p.IsAlive)
            {
                aliveCache.Add(p);
            }
        }
        return aliveCache;
    }

    public List<Pipo> GetAllAliveAdultPips()
    {
        return GetAllPips().Where(p => p.IsAlive && p.IsAdult).ToList();
    }

    public List<Pipo> GetAllWorkablePips()
    {
        return GetAllPips().Where(p => p.IsWorkable()).ToList();
    }

    public List<Pipo> GetAllWorkableBusyPips()
    {
        return GetAllPips().Where(p => p.IsWorkable() && !p.Free).ToList();
    }

    public Pipo GetPipByUID(int uid)
    {
        if (uid == 0)
        {
            return null;
        }
        return GetAllPips().FirstOrDefault(p => p.UID == uid);
    }

    #endregion

    #region Counts

    public int NAliveAdultPips
    {
        get { return GetAllPips().Count(p => p.IsAlive && p.IsAdult); }
    }

    public int NAliveChildrenPips
    {
        get { return GetAllPips().Count(p => p.IsAlive && p.IsChild); }
    }

    public int NWorkablePips
    {
        get { return GetAllPips().Count(p => p.IsWorkable()); }
    }

    public int NWorkableFreePips
    {
        get { return GetAllPips().Count(p => p.IsWorkable() && p.Free); }
    }

    public int NWorkableBusyPips
    {
        get { return GetAllPips().Count(p => p.IsWorkable() && !p.Free); }
    }

    /// <summary>
    /// Grown-up villagers that cannot work (a special state keeps them from it).
    /// </summary>
    public int NUnworkableAdultPips
    {
        get { return GetAllPips().Count(p => p.IsAlive && p.IsAdult && !p.IsWorkable()); }
    }

    /// <summary>
    /// Living villagers in any special state.
    /// </summary>
    public int NAffectedPips
    {
        get { return GetAllPips().Count(p => p.IsAlive && p.specialStates.Count > 0); }
    }

    /// <summary>
    /// The living villagers, children included.
    /// </summary>
    public int VillageSize
    {
        get { return GetAllPips().Count(p => p.IsAlive); }
    }

    public int NWorkableFreePipsOfClass(ClassDefinition classDef)
    {
        return GetAllPips().Count(p => p.IsWorkable() && p.Free && p.ClassDefinition == classDef);
    }

    public bool HasAtLeastNDeadPips(int n, DeathType deathType)
    {
        return GetAllPips().Count(p => p.IsDead(deathType)) >= n;
    }

    #endregion

    #region Work

    /// <summary>
    /// The villager can do the action at the building (free or not).
    /// </summary>
    public bool IsWorkablePip(Pipo pip, Building building, WorkAction action, int param)
    {
        if (pip == null || !pip.IsWorkable() || pip.IsMarkedForKillingAtNight || pip.IsEventControlled)
        {
            return false;
        }
        return building == null || building.CanWorkHere(pip, action, param);
    }

    public List<Pipo> GetWorkableFreePips(Building building, WorkAction action, int param)
    {
        return GetAllPips().Where(p => p.Free && IsWorkablePip(p, building, action, param)).ToList();
    }

    /// <summary>
    /// Whether a free villager can do the action at the building; gives how many can and the
    /// closest one to the building.
    /// </summary>
    public bool HasWorkableFreeFor(Building building, WorkAction action, int param, out int nAvailable, out Pipo closest)
    {
        List<Pipo> available = GetWorkableFreePips(building, action, param);
        nAvailable = available.Count;
        closest = null;
        if (available.Count == 0)
        {
            return false;
        }
        Vector3 pos = building != null ? building.transform.position : Vector3.zero;
        closest = available.OrderBy(p => Vector2.Distance(pos, p.transform.position)).First();
        return true;
    }

    /// <summary>
    /// The free villager closest to the position that can do the assignment at the building:
    /// those whose profession matches the building first.
    /// </summary>
    public Pipo FindWorkableFreePipCloseTo(Vector3 worldPos, Building building, ActionAssignment assignment)
    {
        List<Pipo> available = GetWorkableFreePips(building, assignment.Action, assignment.Param);
        if (available.Count == 0)
        {
            return null;
        }
        JobDefinition job = building != null ? building.definition.jobDefinition : null;
        return available
            .OrderBy(p => job != null && p.jobDefinition == job ? 0 : 1)
            .ThenBy(p => Vector2.Distance(worldPos, p.transform.position))
            .First();
    }

    #endregion

    #region New villagers

    /// <summary>
    /// A new villager in the village; with setInRandomBuilding it lives in a dwelling with room.
    /// </summary>
    public Pipo SpawnNewPip(bool setInRandomBuilding = false)
    {
        CreatureDefinition def = Creatures.PipDefinition;
        Pipo pip = Creatures.SpawnCreature(def, SpawnPosition.LEFT, SpawnLevel.INSIDE, true) as Pipo;
        if (pip != null && setInRandomBuilding)
        {
            List<BuildingDwelling> dwellings = Game.I.buildingsHandler.GetPipDwellings(true).LWhere(d => d.HasSpaceForDwellers);
            BuildingDwelling home = dwellings.ChooseOne();
            if (home != null && home.AddToHome(pip, pip.RaceDefinition))
            {
                pip.TeleportPos(home.GetWaitFrontPosition(0));
            }
        }
        return pip;
    }

    #endregion
}
