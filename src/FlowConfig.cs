/*
 * Loads the turn-flow and animation timings on the first read of I, from the JSON text asset at
 * Resources/Config/FlowConfig. When that asset is missing, a plain instance with the field
 * defaults below is used instead. Either way, the object is kept and returned on every later read.
 */
using System;
using UnityEngine;

/// <summary>
/// Timings of the turn flow and of event animations (seconds of game time); values from
/// Resources/Config/FlowConfig.json.
/// </summary>
[Serializable]
public class FlowConfig
{
    private static FlowConfig _instance;

    public static FlowConfig I
    {
        get
        {
            // The null check makes the load happen once. After it, the same object serves the
            // whole run, and later reads never reload the asset.
            if (_instance == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("Config/FlowConfig");
                _instance = asset != null ? JsonUtility.FromJson<FlowConfig>(asset.text) : new FlowConfig();
            }
            return _instance;
        }
    }

    [Header("Events")]
    public float globalAnticipationTime = 0.5f;
    public float globalRealizationTime = 0.5f;
    public float noTargetsRealizationTime = 0.5f;
    public float miniAnimationWaitTime = 0.5f;
    public float skipEventPeriodMultiplier = 0.25f;
    public bool PauseEveryoneWhenEventComes = true;
    public bool PauseEveryoneWhenEventStarts = true;

    [Header("Buildings")]
    public float wipStagePeriod = 0.3f;
    public float productionStageAnimationPeriod = 0.3f;
}
