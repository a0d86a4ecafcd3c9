/*
 * A terrain trait that adds a fixed delta to every resource delta it filters, whatever the
 * resource type. The sign of the delta picks bonus or malus naming.
 */
using Cat.Localization;
using UnityEngine;


public class ResourceBonusMalusTerrainTrait : TerrainTrait
{
    public int delta = 1;
    public override int Value => delta;

    
    
    public override void FilterResourceDelta(ResourceType resType,ref float value)
    {
        // With delta -2, a value of 5 becomes 3.
        value += delta;
    }


    public override string CreatePrettyName()
    {
        // Zero counts as a malus.
        string suffix = delta > 0 ? "resourcebonus" : "resourcemalus";
        return LocalizationEngine.GetText(TextSuffix + suffix);
    }
}
