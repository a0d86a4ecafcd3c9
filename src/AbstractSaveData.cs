/// <summary>
/// Base of the save wrappers: SS is the store of the game being saved or loaded
/// (Game.I.saveSystemGame), so every wrapper writes into the current save key and slot.
/// </summary>
public abstract class AbstractSaveData
{
    protected ISaveSystem SS
    {
        get { return Game.I.saveSystemGame; }
    }
}
