/*
 * A terrain trait that reports its configured BonusHitpoints as its Value.
 */
using Cat.Localization;
using UnityEngine;

public class BonusHitpointsTerrainTrait : TerrainTrait
{
    public int BonusHitpoints;

    public override int Value => BonusHitpoints;    
}
