/// <summary>
/// Raises the resource cap of the village by its value (read as a global trait by the resources
/// handler).
/// </summary>
public class StorageModifier_BuildingTrait : BuildingTrait
{
    public int storage = 5;

    public override int Value => storage;

    public override string EffectName => "storagemodifier";

    public override bool VisualizedOnTerrain => false;

    public override void ApplyModifiers(MapTerrain terrain, int value, int[] pars)
    {
        if (terrain == null || terrain.Building == null) return;
        Building b = terrain.Building;
        int current = b.modifiersDict.SafeGet(ModifierType.Storage_Mod);
        b.modifiersDict[ModifierType.Storage_Mod] = current + value;
    }
}
