using System;
using System.Collections.Generic;
using System.Linq;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// What the village knows how to build. A building definition is known when it is unlocked (from
/// the start, or when its unlock trigger is reached) or researched: the buildings with a research
/// tier are researched, one at a time and in an open tier. Each day the research under way gathers
/// the village's research points (ResearchPointsBase, and ResearchPointsIncrease more for each tier
/// opened) until it holds as many as its tier; each completed research opens the next tier.
/// </summary>
public class ResearchHandler : MonoBehaviour, IClearable, ISaveable
{
    /// <summary>
    /// What is saved: the known definitions, the research under way and its progress.
    /// </summary>
    [Serializable]
    public class HandlerSaveData : ISaveData
    {
        public List<int> knownBuildingIDs = new List<int>();
        public int currentResearchID;
        public int researchProgress;
        public int maxUnlockedTier = 1;
    }

    public Action<BuildingDefinition> onResearchStarted;
    public Action<BuildingDefinition> onResearchCompleted;

    private HandlerSaveData saveData = new HandlerSaveData();
    private BuildingDefinition currentResearch;
    private bool subscribed;

    /// <summary>The research points the village gathers a day.</summary>
    public int CurrentPoints { get; private set; }

    public int CurrentMaxUnlockedTier => saveData.maxUnlockedTier;

    public ISaveData SaveData => saveData;

    private List<BuildingDefinition> AllDefinitions => Game.I.buildingsHandler.GetAllDefinitions_NoAlloc();

    private void OnEnable()
    {
        Subscribe();
    }

    private void Subscribe()
    {
        if (subscribed || Game.I == null) return;
        Game.I.onStartNewDay += AdvanceResearch;
        subscribed = true;
    }

    private void OnDestroy()
    {
        if (subscribed && Game.I != null)
        {
            Game.I.onStartNewDay -= AdvanceResearch;
        }
        subscribed = false;
    }

    public void InitialiseNewGameStart()
    {
        Clear();
        Subscribe();
        List<BuildingDefinition> all = AllDefinitions;
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i].IsUnlocked() && (all[i].researchTier == 0 || !GConfig.I.EnabledResearch))
            {
                AddKnowledge(all[i]);
            }
        }
        RefreshCurrentPoints();
    }

    public void Clear()
    {
        saveData = new HandlerSaveData();
        currentResearch = null;
        CurrentPoints = 0;
    }

    public void LoadFromSaveData()
    {
        Subscribe();
        currentResearch = saveData.currentResearchID != 0 ? Game.I.buildingsHandler.GetDefinitionByID(saveData.currentResearchID) : null;
        for (int i = 0; i < saveData.knownBuildingIDs.Count; i++)
        {
            BuildingDefinition def = Game.I.buildingsHandler.GetDefinitionByID(saveData.knownBuildingIDs[i]);
            if (def != null)
            {
                def.Unlock();
            }
        }
    }

    #region Knowledge

    public bool HasKnowledgeOf(BuildingDefinition def)
    {
        if (def == null) return false;
        return saveData.knownBuildingIDs.Contains(def.ID) || TConfig.I.CheatBuildAnywhere;
    }

    public List<BuildingDefinition> GetKnownBuildings()
    {
        return AllDefinitions.Where(d => saveData.knownBuildingIDs.Contains(d.ID)).ToList();
    }

    public int NDiscoveredBuildings => saveData.knownBuildingIDs.Count;

    public int NTotalDiscoverableBuildings => AllDefinitions.Count(d => !d.IsTask() && !d.isFakeForAction);

    public bool HasDiscoveredAllBuildings()
    {
        return AllDefinitions.All(d => d.IsTask() || d.isFakeForAction || saveData.knownBuildingIDs.Contains(d.ID));
    }

    /// <summary>
    /// Some known building produces the resource type.
    /// </summary>
    public bool CouldProduceResource(ResourceType resType)
    {
        List<BuildingDefinition> known = GetKnownBuildings();
        for (int i = 0; i < known.Count; i++)
        {
            if (!known[i].HasAnyOutputResources()) continue;
            if (known[i].GetOutputsFromAllExchanges().Any(r => r.type == resType))
            {
                return true;
            }
        }
        return false;
    }

    public void AddKnowledge(BuildingDefinition def)
    {
        if (!saveData.knownBuildingIDs.Contains(def.ID))
        {
            saveData.knownBuildingIDs.Add(def.ID);
        }
    }

    /// <summary>
    /// Definitions whose unlock trigger has now been reached (a building was built, a count
    /// reached...) become known.
    /// </summary>
    public void CheckResearchEnabling()
    {
        List<BuildingDefinition> all = AllDefinitions;
        for (int i = 0; i < all.Count; i++)
        {
            BuildingDefinition def = all[i];
            if (HasKnowledgeOf(def) || def.researchTier > 0) continue;
            if (def.IsUnlocked() || def.TryUnlock())
            {
                AddKnowledge(def);
            }
        }
    }

    #endregion

    #region Research

    public bool IsCurrentlyResearchingSomething()
    {
        return currentResearch != null;
    }

    /// <summary>
    /// The buildings that are researched, by tier.
    /// </summary>
    public List<BuildingDefinition> GetResearchableBuildings()
    {
        return AllDefinitions.Where(d => d.researchTier > 0).OrderBy(d => d.researchTier).ThenBy(d => d.ID).ToList();
    }

    public bool IsTierOpen(int tier)
    {
        if (GConfig.I.demoEnabled && tier > GConfig.I.demoMaxResearchTier) return false;
        return tier <= saveData.maxUnlockedTier;
    }

    public bool IsResearching(BuildingDefinition def) => currentResearch == def;

    public int ResearchProgress => saveData.researchProgress;

    public int PointsNeeded(BuildingDefinition def) => def.researchTier;

    /// <summary>
    /// A research starts when no other is under way and the building, not known yet, is in an open tier.
    /// </summary>
    public bool StartResearch(BuildingDefinition def)
    {
        if (def == null || HasKnowledgeOf(def) || IsCurrentlyResearchingSomething() || !IsTierOpen(def.researchTier)) return false;
        currentResearch = def;
        saveData.currentResearchID = def.ID;
        saveData.researchProgress = 0;
        onResearchStarted?.Invoke(def);
        return true;
    }

    public void StopResearch()
    {
        currentResearch = null;
        saveData.currentResearchID = 0;
        saveData.researchProgress = 0;
    }

    public void RefreshCurrentPoints()
    {
        CurrentPoints = Mathf.FloorToInt(GConfig.I.ResearchPointsBase + GConfig.I.ResearchPointsIncrease * (saveData.maxUnlockedTier - 1));
    }

    /// <summary>
    /// A new day: the research under way gathers the day's points, and completes once it holds the
    /// points it needs.
    /// </summary>
    private void AdvanceResearch()
    {
        RefreshCurrentPoints();
        if (currentResearch == null) return;
        saveData.researchProgress += CurrentPoints;
        if (saveData.researchProgress >= PointsNeeded(currentResearch))
        {
            CompleteResearch();
        }
    }

    private void CompleteResearch()
    {
        BuildingDefinition def = currentResearch;
        StopResearch();
        def.Unlock();
        AddKnowledge(def);
        saveData.maxUnlockedTier++;
        RefreshCurrentPoints();
        ShortMessageGUI.AddMessage(LocalizationEngine.GetText("msg_research_completed", def.GetPrettyName(true)), def);
        onResearchCompleted?.Invoke(def);
    }

    #endregion
}
