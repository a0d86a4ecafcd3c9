/*
 * A terrain trait that adds no members; all its behaviour is inherited from TerrainTrait.
 */
using Cat.Localization;
using UnityEngine;

public class BlockGrowthTerrainTrait : TerrainTrait
{
}
