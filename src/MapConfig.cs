/*
 * Serializable map settings holding a list of clump configurations that starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MapConfig
{
    public List<MapClumpConfig> clumps = new List<MapClumpConfig>();
}
