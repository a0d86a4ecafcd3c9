using System;
using UnityEngine;

/// <summary>
/// Test and cheat switches. Every switch is off by default, so a normal run plays the real game;
/// Resources/Config/TConfig.json may only be edited for testing.
/// </summary>
[Serializable]
public class TConfig
{
    private static TConfig _instance;

    public static TConfig I
    {
        get
        {
            if (_instance == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("Config/TConfig");
                _instance = asset != null ? JsonUtility.FromJson<TConfig>(asset.text) : new TConfig();
            }
            return _instance;
        }
    }

    [Header("Start")]
    public int StartDay;
    public bool skipIntro;
    public bool SkipCutscenes;
    public bool allowTestingValues;

    [Header("Cheats")]
    public bool CheatAddResources;
    public bool CheatBuildAnywhere;
    public bool CheatInstantConstruction;
    public bool CheatNoBuildingCosts;
    public bool CheatSpawnPips;
    public bool CheatTraitsFulfilled;

    [Header("Pass turn speed")]
    public bool FastPassTurn_Animations;
    public bool FastPassTurn_PassTurnSpeed;
    public bool FastPassTurn_RunSpeed;
    public bool SuperFastPassTurn_PrepareAnims;
    public bool SuperFastPassTurn_RemoveWaits;
    public bool UltraFastPassTurn;
    public bool InstantPopups;
    public bool fastWorkMode;
    public bool JumpToThisDayNextTurn;

    [Header("Scales")]
    public bool ForceShowBalances;
    public bool SkipScaleBattleUI;
    public bool ignoreScaleConstraints;

    [Header("Events")]
    public bool eventsEachDay;
    public bool eventsUniformlyRandom;
    public bool ignoreEventConstraints;
    public bool forcedBossChoice;
    public int ForcedEventStrength;
    public bool forcedEventOnlyOnce;
    public bool forceAlwaysTestEvent;
    public bool useTestEventNextTurn;
    [NonSerialized] public EventDefinition testEvent;
    [NonSerialized] public EventClass forcedEventClass;
    [NonSerialized] public EventDefinition[] forcedDirectEvents;
    [NonSerialized] public EventDefinition[] forcedPredictionEvents;

    /// <summary>
    /// Brings every gameplay scale to the threat its scenario targets at the given day. Also used
    /// by the doomsday call, which forces the apocalypse threat.
    /// </summary>
    public void ForceScalesAtThreatTarget(int day)
    {
        Game.I.scalesHandler.ForceScalesAtThreatTarget(day);
    }
}
