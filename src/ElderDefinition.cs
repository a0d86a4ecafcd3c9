using System;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// An elder the player can lead the village with: its name, icon, camera limits and the elder
/// traits that change the rules of the game while it is the current elder.
/// </summary>
public class ElderDefinition : GameElementDefinition
{
    /// <summary>
    /// Camera and grid limits of the elder's village.
    /// </summary>
    [Serializable]
    public class Details
    {
        public int GridViewX = 10;
        public int GridViewY = 8;
    }

    /// <summary>
    /// What is kept about an elder across games.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int reachedMasteryLevel;
    }

    [Header("Elder")]
    public string elderName;
    public bool IsDefaultElder;
    [Tooltip("Winning a game with this elder unlocks the elder that names it here.")]
    public ElderDefinition unlockingElder;
    public TraitDefinition[] traits = new TraitDefinition[0];
    public ElderModifiers modifiers = new ElderModifiers();
    public CustomElderTraitTag[] customTraitTags = new CustomElderTraitTag[0];
    public Details DefaultDetails = new Details();

    public override GameDefinitionType DefType => GameDefinitionType.ElderDefinition;

    protected override TraitDefinition[] DefaultTraits => traits;

    public bool HasCustomTrait(CustomElderTraitTag tag)
    {
        return Array.IndexOf(customTraitTags, tag) >= 0;
    }

    public override string GetPrettyName(bool forceNoColor = false)
    {
        string key = string.IsNullOrEmpty(prettyNameKey) ? "elder_" + (string.IsNullOrEmpty(elderName) ? name.ToLower() : elderName) : prettyNameKey;
        return LocalizationEngine.GetText(key);
    }

    public override bool IsUnlocked()
    {
        if (IsDefaultElder) return true;
        return base.IsUnlocked();
    }
}
