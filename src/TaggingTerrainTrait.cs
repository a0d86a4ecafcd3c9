using UnityEngine;

/// <summary>
/// A terrain trait that doesn't do anything by itself and is merely for tagging purposes.
/// </summary>
public class TaggingTerrainTrait : TerrainTrait
{
}
