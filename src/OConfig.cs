/*
 * Holds the player's options as one shared object. Instance builds it lazily from the JSON
 * defaults in Resources, or from the field defaults when that asset is missing. The setter lets a
 * loaded save replace it. CreateDefault reads the asset anew on every call and caches nothing, so
 * it can give a fresh default copy without touching Instance. LanguageID turns the stored language
 * string into the enum.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's options. Defaults come from Resources/Config/OConfig.json; the options screen
/// changes them and Game keeps them in the options save (key "OConfig").
/// </summary>
[Serializable]
public class OConfig
{
    private static OConfig _instance;

    public static OConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = CreateDefault();
            }
            return _instance;
        }
        // Setting null makes the next read of Instance rebuild the defaults from the asset.
        set { _instance = value; }
    }

    public static OConfig CreateDefault()
    {
        TextAsset asset = Resources.Load<TextAsset>("Config/OConfig");
        // The asset is read on every call. Each result is a separate object, so changing one never
        // changes Instance.
        return asset != null ? JsonUtility.FromJson<OConfig>(asset.text) : new OConfig();
    }

    [Header("Video")]
    public FullScreenMode fullscreenMode;
    public int resWidth = 1920;
    public int resHeight = 1080;
    public int refreshRate = 60;
    public int targetFramerate = 60;
    public int vsyncCount = 1;
    public bool pixelPerfect = true;
    // 1 to 100 (the options screen's sliders); 50 leaves the picture as it is.
    public int gammaChoice = 50;
    public int saturationChoice = 50;

    [Header("UI")]
    public string language = "english";
    public FontChoice font;
    public bool ForceMinFontSize;
    public int hudScaleDeltaChoice = 5;
    public bool clampCursor;
    public bool useHardwareCursor;
    public bool invertHighlightToggle;
    public bool ShowSingleResMods;

    [Header("Audio")]
    public bool masterOn = true;
    public int masterLevel = 5;
    public bool musicOn = true;
    public int musicLevel = 5;
    public bool sfxsOn = true;
    public int sfxLevel = 5;
    public bool uisfxOn = true;
    public int uisfxLevel = 5;
    public bool voiceOn = true;
    public int voiceLevel = 5;
    public bool AudioFilterOn = true;
    public bool pauseMusicUnfocused;

    [Header("Game")]
    public bool pauseGameUnfocused;
    public bool fasterPassTurn;
    public bool superPassTurn;
    public bool zoomOutOnPassTurn = true;
    public bool allowZoomedInGameplay = true;
    public bool confirmPassTurnOnHunger = true;
    public bool confirmPassTurnOnWorkers = true;
    public bool SkipDialogues;
    public bool SkipAllCutscenes;
    public bool InstantPopups;
    public bool allowHolidayChanges = true;
    public bool AutoassignFood = true;
    public bool AlwaysAutoLockPips;
    public bool analyticsOptedIn;

    [Header("Controls")]
    public bool enableNativeController;
    public bool AllowCameraEdgePanning = true;
    public int inputSensitivityChoice = 5;
    public int controllerPassTurnDelay = 1;
    /// <summary>
    /// One slot per GameInput value below COUNT, indexed by (int)GameInput. Every slot starts at
    /// zero.
    /// </summary>
    public int[] KeyBindings_Keyboard = new int[(int)GameInput.COUNT];
    public int[] KeyBindings_Controller = new int[(int)GameInput.COUNT];

    [Header("Accessibility")]
    public int textSpeed = 5;
    public int panSpeed = 3;
    public int tooltipDelay = 1;
    public bool disableFlashes;
    public bool disableTrembles;
    public bool disableBlood;
    public bool allowCursorClickAnimation = true;

    public LanguageID LanguageID
    {
        get
        {
            LanguageID id;
            // The parse result is ignored. A name that matches no member, or a null one, leaves id
            // at default(LanguageID), the enum's zero value, and that is returned. Case is
            // ignored, so "English" and "english" give the same member.
            Enum.TryParse(language, true, out id);
            return id;
        }
    }

    /// <summary>
    /// Stored in lower case, as the language names of PlayerGameDetails.availableGameLanguages.
    /// </summary>
    public void AssignLanguage(string languageName)
    {
        // languageName must not be null, since ToLower is called on it. ToLower follows the
        // current culture's casing rules.
        language = languageName.ToLower();
    }
}
