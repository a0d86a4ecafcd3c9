using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game mechanics unlocked so far ("Elders", "BuildingSS", "Events_Minor"...), by key.
/// Unlocked ones stay unlocked for the player.
/// </summary>
public class MechanicsHandler : MonoSingleton<MechanicsHandler>
{
    private const string PREFS_KEY = "mechanics_unlocked";

    private HashSet<string> unlocked;

    private HashSet<string> Unlocked
    {
        get
        {
            if (unlocked == null)
            {
                unlocked = new HashSet<string>();
                string saved = PlayerPrefs.GetString(PREFS_KEY, "");
                foreach (var key in saved.Split(','))
                {
                    if (!string.IsNullOrEmpty(key)) unlocked.Add(key);
                }
            }
            return unlocked;
        }
    }

    /// <summary>
    /// Whether a mechanic is unlocked; defaultValue answers for a mechanic that the config does
    /// not lock (no tutorial to unlock it).
    /// </summary>
    public bool HasUnlocked(string key, bool defaultValue)
    {
        if (Unlocked.Contains(key)) return true;
        return defaultValue && !Config.IN_TUTORIAL_ANY;
    }

    public bool HasUnlocked(MechanicDefinition mechanic)
    {
        return mechanic == null || HasUnlocked(mechanic.name, false);
    }

    public void Unlock(string key)
    {
        if (Unlocked.Add(key))
        {
            PlayerPrefs.SetString(PREFS_KEY, string.Join(",", Unlocked));
            PlayerPrefs.Save();
        }
    }
}
