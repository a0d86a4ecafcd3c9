using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Version numbers of the build and of the game being played. Rules that changed between
/// versions ask for GameUniqueVersion: the version a loaded story was started with, or the
/// build's own version when no story is running. Numbers from Resources/Config/VersionChecker.json.
/// </summary>
public static class VersionChecker
{
    [Serializable]
    private class Settings
    {
        public int uniqueVersion = 105;
        public int uniqueVersionNonExperimental = 105;
        public int leaderboardUniqueVersion = 105;
        public int difficultyChangeVersion = 104;
        public bool experimental;
        public bool secretVersion;
        public bool testNewContent;
        public List<int> availableBalanceVersions = new List<int> { 105 };
    }

    private static Settings _settings;

    private static Settings S
    {
        get
        {
            if (_settings == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("Config/VersionChecker");
                _settings = asset != null ? JsonUtility.FromJson<Settings>(asset.text) : new Settings();
            }
            return _settings;
        }
    }

    public static int UNIQUE_VERSION => S.uniqueVersion;
    public static int UNIQUE_VERSION_NONEXPERIMENTAL => S.uniqueVersionNonExperimental;
    public static int LEADERBOARD_UNIQUE_VERSION => S.leaderboardUniqueVersion;
    public static bool EXPERIMENTAL => S.experimental;
    public static bool SECRET_VERSION => S.secretVersion;
    public static bool TEST_NEW_CONTENT => S.testNewContent;

    /// <summary>
    /// The version the current story was created with; the build's version outside a story.
    /// </summary>
    public static int GameUniqueVersion
    {
        get
        {
            if (Game.I != null && Game.I.playerGameDetails != null && Game.I.playerGameDetails.saveData.uniqueVersion > 0)
            {
                return Game.I.playerGameDetails.saveData.uniqueVersion;
            }
            return UNIQUE_VERSION;
        }
    }

    public static bool HasDifficultyChangeVersion => GameUniqueVersion >= S.difficultyChangeVersion;

    public static List<int> AvailableBalanceVersion => S.availableBalanceVersions;

    /// <summary>
    /// The newest balance version not newer than the story's version.
    /// </summary>
    public static int BalanceVersionNumber
    {
        get
        {
            int version = GameUniqueVersion;
            List<int> older = AvailableBalanceVersion.Where(v => v <= version).ToList();
            return older.Count > 0 ? older.Max() : AvailableBalanceVersion.Min();
        }
    }

    public static string BalanceVersion => BalanceVersionNumber.ToString();
}
