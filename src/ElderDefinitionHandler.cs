using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Knows the elder definitions and which one leads the current game (Game.I.elderDefinitionHandler).
/// The current elder's traits are the "elder traits" the rules ask for; while it leads, its traits
/// are registered as global traits and its modifiers (ElderModifiers) are registered. The state (current elder, what is kept per elder) is one
/// payload, SaveData, written as a whole by ElderDefinitionHandlerData.
/// </summary>
public class ElderDefinitionHandler : MonoBehaviour, ISaveable
{
    [Serializable]
    public class Data : ISaveData
    {
        public int currentElderID;
        public Dictionary<int, ElderDefinition.SaveData> elders = new Dictionary<int, ElderDefinition.SaveData>();
    }

    private Data data = new Data();
    private List<ElderDefinition> allElderDefinitions;
    private ElderDefinition currentElderDefinition;
    private ElderDefinition registeredElder;

    public ISaveData SaveData
    {
        get
        {
            data.currentElderID = CurrentElderID;
            return data;
        }
    }

    /// <summary>
    /// What is kept about each elder across games, by elder ID.
    /// </summary>
    public Dictionary<int, ElderDefinition.SaveData> additionalElderDefData => data.elders;

    private void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Reads the elders once; later calls do nothing.
    /// </summary>
    public void Initialise()
    {
        if (allElderDefinitions != null) return;
        allElderDefinitions = DataLoader.LoadAllElderDefinitions();
    }

    /// <summary>
    /// A new game starts with the elder chosen in the menu (the default one otherwise).
    /// </summary>
    public void InitialiseNewGameStart()
    {
        ElderDefinition def = GetCurrentElderDefinition();
        if (def != null) def.SetEncountered();
        RegisterCurrentElderTraits();
    }

    /// <summary>
    /// Rebuilds the handler from the payload just read back.
    /// </summary>
    public void LoadFromSaveData()
    {
        if (data.elders == null) data.elders = new Dictionary<int, ElderDefinition.SaveData>();
        SetCurrentElderByID(data.currentElderID);
        RegisterCurrentElderTraits();
    }

    public List<ElderDefinition> GetAllElderDefinitions()
    {
        Initialise();
        return new List<ElderDefinition>(allElderDefinitions);
    }

    public ElderDefinition GetDefaultElder()
    {
        Initialise();
        for (int i = 0; i < allElderDefinitions.Count; i++)
        {
            if (allElderDefinitions[i].IsDefaultElder) return allElderDefinitions[i];
        }
        return allElderDefinitions.Count > 0 ? allElderDefinitions[0] : null;
    }

    public ElderDefinition GetElderDefinitionByID(int id)
    {
        Initialise();
        return allElderDefinitions.Find(x => x.ID == id);
    }

    public ElderDefinition GetCurrentElderDefinition()
    {
        if (currentElderDefinition == null) currentElderDefinition = GetDefaultElder();
        return currentElderDefinition;
    }

    public int CurrentElderID
    {
        get
        {
            ElderDefinition def = GetCurrentElderDefinition();
            return def != null ? def.ID : 0;
        }
    }

    /// <summary>
    /// Chooses the elder of the next game (new game menu).
    /// </summary>
    public void SetCurrentElderDefinition(ElderDefinition def)
    {
        currentElderDefinition = def;
        data.currentElderID = CurrentElderID;
    }

    /// <summary>
    /// Unknown ids fall back to the default elder.
    /// </summary>
    public void SetCurrentElderByID(int id)
    {
        currentElderDefinition = GetElderDefinitionByID(id) ?? GetDefaultElder();
        data.currentElderID = CurrentElderID;
    }

    public bool IsCurrent(ElderID id)
    {
        return CurrentElderID == (int)id;
    }

    public bool HasCustomTrait(CustomElderTraitTag tag)
    {
        ElderDefinition def = GetCurrentElderDefinition();
        return def != null && def.HasCustomTrait(tag);
    }

    /// <summary>
    /// The current elder's traits of type T, as traits (callers cast them).
    /// </summary>
    public IEnumerable<TraitDefinition> GetTraitsFast<T>() where T : TraitDefinition
    {
        ElderDefinition def = GetCurrentElderDefinition();
        if (def == null || def.traits == null) yield break;
        for (int i = 0; i < def.traits.Length; i++)
        {
            if (def.traits[i] is T) yield return def.traits[i];
        }
    }

    public bool TryGetTrait<T>(out T trait) where T : TraitDefinition
    {
        foreach (var t in GetTraitsFast<T>())
        {
            trait = (T)t;
            return true;
        }
        trait = null;
        return false;
    }

    /// <summary>
    /// Makes the current elder's traits global and registers its modifiers (and drops the previous
    /// elder's).
    /// </summary>
    private void RegisterCurrentElderTraits()
    {
        if (registeredElder != null)
        {
            foreach (var ptr in registeredElder.AllTraits.r)
            {
                GameElementDefinition.GlobalTraits.Remove(ptr);
            }
            registeredElder.modifiers.Unregister();
        }
        registeredElder = GetCurrentElderDefinition();
        if (registeredElder != null)
        {
            foreach (var ptr in registeredElder.AllTraits.r)
            {
                if (!GameElementDefinition.GlobalTraits.Contains(ptr)) GameElementDefinition.GlobalTraits.Add(ptr);
            }
            registeredElder.modifiers.Register();
        }
    }
}
