using System;
using UnityEngine;

/// <summary>
/// Who plays the current story and how: the elder's name given at the new game, the player's
/// platform name and picture (offline: the system user, no picture), the difficulty, and the
/// versions the story was created with.
/// </summary>
[Serializable]
public class PlayerGameDetails
{
    /// <summary>
    /// Languages the options screen offers, in lower case.
    /// </summary>
    public static string[] availableGameLanguages = { "english" };

    [Serializable]
    public class SaveData
    {
        public int saveVersion;
        public int uniqueVersion;
        public int masteryLevel;
        public float storyPlayTime;
    }

    public string playerElderName = "";
    public string personaName = Environment.UserName;
    [NonSerialized] public Texture2D playerIcon;
    public DifficultyChoice difficulty = DifficultyChoice.NORMAL;
    public SaveData saveData = new SaveData();
}
