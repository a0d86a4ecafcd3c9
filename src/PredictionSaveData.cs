using System;

/// <summary>
/// The saved state of one EventPrediction: its countdown, nature and type, the strength it
/// arrived with, its chain links (by UID) and its outcome.
/// </summary>
[Serializable]
public class PredictionSaveData : ISaveData
{
    public int UID;
    public PredictionType predType;
    public EventNature nature;

    public int turnsBeforeArrival;
    public int visionTurns;
    public int dayOfArrival;
    public int remainingTurns;

    public bool destiny;
    public bool DestinyDefined;
    public bool apocaliptic;
    public bool cannotChain;

    public int chainedFromUID;
    public int ChainDepth;
    public string choicePath;

    public int StrengthMod;
    public int ArrivalStrength;
    public int ArrivalDanger;

    public bool active;
    public bool shown;
    public bool passed;
    public bool completed;
    public bool fulfilled;
}
