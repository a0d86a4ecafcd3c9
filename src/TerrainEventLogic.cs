using UnityEngine;

/// <summary>
/// Used for events that target map terrain.
/// </summary>
public class TerrainEventLogic : EventLogic<MapTerrain, TerrainEventSelector, TerrainEventEffect, TerrainEventAnimation>
{

}
