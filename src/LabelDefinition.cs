using Cat.Localization;
using UnityEngine;

/// <summary>
/// A label that links two creatures (friends, rivals...): the active side and the passive side have
/// their own names. TagAssignment tells how an event hands it out.
/// </summary>
public class LabelDefinition : GameElementDefinition
{
    [Header("Label")]
    public TagAssignment TagAssignment;
    [Tooltip("Not shown to the player.")]
    public bool Hidden;
    public string activeNameKey;
    public string passiveNameKey;
    public TagLinkType TagLinkType;
    [Tooltip("Added to an event's action value for each pair the label links.")]
    public int ActionValue;

    public override GameDefinitionType DefType => GameDefinitionType.LabelDefinition;

    private string Key => string.IsNullOrEmpty(prettyNameKey) ? name.ToLower() : prettyNameKey;

    public void SetUnlocked(bool unlocked)
    {
        if (unlocked)
            Unlock();
        else
            UnlockedIDs.Remove(UNIQUE_ENTITY_ID);
    }

    public string CreatePrettyName()
    {
        return LocalizationEngine.GetText(Key);
    }

    public override string GetPrettyName(bool forceNoColor = false)
    {
        return CreatePrettyName();
    }

    public string GetActiveName()
    {
        return LocalizationEngine.GetText(string.IsNullOrEmpty(activeNameKey) ? Key + "_active" : activeNameKey);
    }

    public string GetPassiveName()
    {
        return LocalizationEngine.GetText(string.IsNullOrEmpty(passiveNameKey) ? Key + "_passive" : passiveNameKey);
    }
}
