/*
 * Holds nine independent boolean flags, each false unless set; the Serializable attribute lets
 * Unity store the whole group inside another serialized object or asset.
 */
using System;
using Cat.Localization;
using UnityEngine;

[Serializable]
public class EventChoiceFilters
{
    public bool ignoreThreatRanges = false;
    public bool ignoreConstraints = false;
    public bool ignoreLocked = false;
    public bool ignoreApocalypse = false;
    public bool ignoreDirectChain = false;
    public bool ignoreChainExcluded = false;
    public bool ignoreChainLocked = false;
    public bool ignoreHotOnly = false;
    public bool ignoreAlreadyPredicted = false;
}
