/*
 * Holds debug switches, read once from Resources/Config/DConfig.json on first access to I. Without
 * that asset, a new DConfig with every switch false is used. The same instance is returned on
 * every later access, so the file is never read again.
 */
using System;
using UnityEngine;

/// <summary>
/// Debug verbosity and debug test switches, all off by default; values from
/// Resources/Config/DConfig.json.
/// </summary>
[Serializable]
public class DConfig
{
    private static DConfig _instance;

    public static DConfig I
    {
        get
        {
            if (_instance == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("Config/DConfig");
                // JsonUtility leaves fields that are missing from the JSON at false.
                _instance = asset != null ? JsonUtility.FromJson<DConfig>(asset.text) : new DConfig();
            }
            return _instance;
        }
    }

    [Header("Events")]
    public bool eventControllerVerbose;
    public bool eventLogicVerbose;
    public bool eventClassChooserVerbose;
    public bool eventChainVerbose;
    public bool eventChoiceVerbose;
    public bool eventVerboseChoiceStatus;
    public bool eventVerboseWeights;
    public bool eventTargetThreatVerbose;
    public bool eventMiniAnimsVerbose;
    public bool eventExecutionChecks;
    public bool animSequencesVerbose;

    [Header("Tests")]
    public bool testNoEventAvailable;
    public bool testForcedEventException;

    [Header("Other")]
    public bool savedStateVerbose;
    public bool debugBuildingDamage;
    public bool verboseInput;
    public bool zoomVerbose;
    public bool disableCameraPan;
}
