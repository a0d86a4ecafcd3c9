using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The profile of a save slot, kept in the slot's stats save (key "profile"): whether a story is
/// saved to continue, the stories won, the profile's play time and its tutorial progress.
/// </summary>
public class PlayerProfileData
{
    private const string KEY = "profile";

    [Serializable]
    public class SaveData
    {
        public bool hasGameToLoad;
        public int nWonStories;
        public float profilePlayTime;
        public List<TutorialController.TutorialSection> completedTutorialSections = new List<TutorialController.TutorialSection>();
    }

    public SaveData saveData = new SaveData();

    private ISaveSystem SS
    {
        get { return Game.I.saveSystemStats; }
    }

    public float CurrentProfilePlayTime
    {
        get { return saveData.profilePlayTime; }
    }

    public void Load()
    {
        saveData = SS.GetSerializedOrNew<SaveData>(KEY);
    }

    public void Save()
    {
        SS.SetSerialized(KEY, saveData);
        SS.Save();
    }

    /// <summary>
    /// slot -1 is the current slot; another slot is read from its own file. A story counts only
    /// if its save file is there too.
    /// </summary>
    public bool HasGameToLoad(int slot = -1)
    {
        if (slot < 0 || (SS is JSONSaveSystem current && current.Slot == slot))
        {
            return saveData.hasGameToLoad && Game.I.saveSystemGame.ExistsFile();
        }

        JSONSaveSystem stats = new JSONSaveSystem(Game.STATS_SAVE_KEY, slot);
        stats.Load();
        JSONSaveSystem game = new JSONSaveSystem(Game.GAME_SAVE_KEY, slot);
        return stats.GetSerializedOrNew<SaveData>(KEY).hasGameToLoad && game.ExistsFile();
    }

    public void SetHasGameToLoad(bool hasGameToLoad, bool skipSave = false)
    {
        saveData.hasGameToLoad = hasGameToLoad;
        if (!skipSave)
        {
            Save();
        }
    }

    public IEnumerator SetHasGameToLoadCO(bool hasGameToLoad, bool skipSave)
    {
        SetHasGameToLoad(hasGameToLoad, true);
        if (!skipSave)
        {
            SS.SetSerialized(KEY, saveData);
            yield return SS.SaveCO();
        }
    }

    public void SetProfilePlayTime(float playTime)
    {
        saveData.profilePlayTime = playTime;
    }

    public void AddWonStory()
    {
        saveData.nWonStories++;
        Save();
    }

    /// <summary>
    /// The tutorial will be offered again.
    /// </summary>
    public void ClearTutorial()
    {
        saveData.completedTutorialSections.Clear();
        Save();
    }
}
