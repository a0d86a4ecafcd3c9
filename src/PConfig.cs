/*
 * Gameplay settings live in the serialized fields of one scene object, which Awake overwrites from
 * a JSON resource and exposes through the static I. The two chance lookups search for components
 * on this same object on every call and fall back to the default fields when none is found.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gameplay parameters that difficulty and elders can modify (GameParameter assets read through
/// Get()). Values from Resources/Config/PConfig.json; the chance curves come from the
/// EventGoodChanceParameters and EventClassChanceCollection components next to it, when present.
/// </summary>
public class PConfig : MonoBehaviour
{
    private static PConfig _instance;

    public static PConfig I
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PConfig>();
            }
            return _instance;
        }
    }

    [Header("Features")]
    public BoolGameParameter ResearchEnabled;
    public BoolGameParameter PredictionsEnabled;
    public BoolGameParameter ConsiderBonusScaleChanges;
    public BoolGameParameter ExplorationEnabled;
    public BoolGameParameter ApocalypseEnabled;
    public BoolGameParameter EventsEnabled;
    public BoolGameParameter EventsRandom;

    [Header("Start")]
    public GameElementsGameParameter StartingResources;

    [Header("Research")]
    public IntegerGameParameter ResearchPointsBase;
    public FloatGameParameter ResearchPointsIncrease;

    [Header("Events")]
    public IntegerGameParameter EventThreatCurveTurnsOffset;
    public FloatGameParameter EventClassHotnessBonus;
    public FloatGameParameter EventClassHotnessMinimum;
    public FloatGameParameter EventNatureWeight_Weather;
    public FloatGameParameter EventNatureWeight_Risk;
    public FloatGameParameter EventDecayDivisor;

    [Tooltip("Used when no EventGoodChanceParameters component is present")]
    public float defaultEventGoodChance = 0.3f;
    [Tooltip("Used for classes without EventClassChanceParameters")]
    public float defaultEventClassChance = 0.2f;

    private void Awake()
    {
        _instance = this;
        TextAsset asset = Resources.Load<TextAsset>("Config/PConfig");
        if (asset != null)
        {
            // Only fields named in the JSON are overwritten; the others keep their inspector
            // values, as do all fields when the asset is missing.
            JsonUtility.FromJsonOverwrite(asset.text, this);
        }
    }

    /// <summary>
    /// Chance that a coming event is good, from the year curve when one is configured.
    /// </summary>
    public float EventGoodChance
    {
        get
        {
            // The component is looked up on each read, so adding or removing it at runtime changes
            // the result; without it the chance is defaultEventGoodChance, 0.3 unless the
            // inspector or JSON sets another value.
            EventGoodChanceParameters parameters = GetComponent<EventGoodChanceParameters>();
            return parameters != null ? parameters.Evaluate() : defaultEventGoodChance;
        }
    }

    public float GetEventClassChance(EventClass eventClass)
    {
        EventClassChanceCollection collection = GetComponent<EventClassChanceCollection>();
        // A missing collection and a class with no parameters in it both fall back to
        // defaultEventClassChance.
        EventClassChanceParameters parameters = collection != null ? collection.GetParams(eventClass) : null;
        return parameters != null ? parameters.Evaluate() : defaultEventClassChance;
    }
}
