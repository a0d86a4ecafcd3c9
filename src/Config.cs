/*
 * Holds game-wide flags and limits as static fields with built-in defaults. The static
 * constructor, which runs on first use of Config, replaces them all from
 * Resources/Config/Config.json when that asset exists. The JSON is read into the private Settings
 * class because JsonUtility fills instance fields, not static ones. PIRATING_CHECK stays a
 * constant and is never read from the file.
 */
using System;
using UnityEngine;

/// <summary>
/// Static build flags and limits of the game. The flags the code fixes stay constants; the
/// numeric limits come from Resources/Config/Config.json.
/// </summary>
public static class Config
{
    // The piracy check of SiteLock always runs.
    public const bool PIRATING_CHECK = true;

    public static bool IN_TUTORIAL_SCENE = false;
    public static bool IN_TUTORIAL_ANY = false;
    public static bool TEST_ALL_EVENTS = false;
    public static bool DEBUG_KEYS = false;
    public static bool USE_ONLINE_SCORES = false;
    public static bool ADD_RESOURCES_AT_FIRST_TURN = true;
    public static bool PRODUCTION_DURING_PASS_TURN = false;
    public static bool SHOW_CURRENT_TRACK_GUI = true;

    public static int MAX_SCALE_VALUE = 12;
    public static int MAX_THREAT_FOR_STRENGTH = 10;
    public static int MAX_EVENT_WRITTEN_STRENGTH = 10;

    public static float WORLD_TOP_DEPTH = 100f;
    public static float WORLD_TOP_TO_BOT = 50f;
    public static float PER_PIXEL_DEPTH = 0.01f;

    [Serializable]
    private class Settings
    {
        public bool IN_TUTORIAL_SCENE;
        public bool IN_TUTORIAL_ANY;
        public bool TEST_ALL_EVENTS;
        public bool DEBUG_KEYS;
        public bool USE_ONLINE_SCORES;
        /// <summary>
        /// Settings defaults match the static ones, so a key missing from the JSON gives the same
        /// value as having no file at all.
        /// </summary>
        public bool ADD_RESOURCES_AT_FIRST_TURN = true;
        public bool PRODUCTION_DURING_PASS_TURN;
        public bool SHOW_CURRENT_TRACK_GUI = true;
        public int MAX_SCALE_VALUE = 12;
        public int MAX_THREAT_FOR_STRENGTH = 10;
        public int MAX_EVENT_WRITTEN_STRENGTH = 10;
        public float WORLD_TOP_DEPTH = 100f;
        public float WORLD_TOP_TO_BOT = 50f;
        public float PER_PIXEL_DEPTH = 0.01f;
    }

    static Config()
    {
        TextAsset asset = Resources.Load<TextAsset>("Config/Config");
        // Without the asset, every field keeps its initializer value.
        if (asset == null)
        {
            return;
        }

        // Malformed JSON throws inside the static constructor, and Config then fails with a
        // TypeInitializationException on every use.
        Settings s = JsonUtility.FromJson<Settings>(asset.text);
        IN_TUTORIAL_SCENE = s.IN_TUTORIAL_SCENE;
        IN_TUTORIAL_ANY = s.IN_TUTORIAL_ANY;
        TEST_ALL_EVENTS = s.TEST_ALL_EVENTS;
        DEBUG_KEYS = s.DEBUG_KEYS;
        USE_ONLINE_SCORES = s.USE_ONLINE_SCORES;
        ADD_RESOURCES_AT_FIRST_TURN = s.ADD_RESOURCES_AT_FIRST_TURN;
        PRODUCTION_DURING_PASS_TURN = s.PRODUCTION_DURING_PASS_TURN;
        SHOW_CURRENT_TRACK_GUI = s.SHOW_CURRENT_TRACK_GUI;
        MAX_SCALE_VALUE = s.MAX_SCALE_VALUE;
        MAX_THREAT_FOR_STRENGTH = s.MAX_THREAT_FOR_STRENGTH;
        MAX_EVENT_WRITTEN_STRENGTH = s.MAX_EVENT_WRITTEN_STRENGTH;
        WORLD_TOP_DEPTH = s.WORLD_TOP_DEPTH;
        WORLD_TOP_TO_BOT = s.WORLD_TOP_TO_BOT;
        PER_PIXEL_DEPTH = s.PER_PIXEL_DEPTH;
    }
}
