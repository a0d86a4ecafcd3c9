// Non-monobehaviours scripts can also be saved
public class ScaleBalanceData : AbstractSaveData
{
    public ScaleBalanceSaveData saveData = new ScaleBalanceSaveData();
    /// <summary>
    /// Forms the save key: id 3 reads and writes "balanceSD3". ScalesHandlerData passes each
    /// balance's array index.
    /// </summary>
    private int id;

    public ScaleBalanceData(int id)
    {
        this.id = id;
    }

    public void SetValues(ScaleBalance balance)
    {
        saveData = balance.saveData;
    }

    public void GetValues(ScaleBalance balance)
    {
        balance.saveData = saveData;
    }

    public void Save()
    {
        SS.SetSerialized("balanceSD"+id, saveData);
    }

    public void Load()
    {
        // Reads the same key Save writes, so the id must match between saving and loading.
        saveData = SS.GetSerializedOrNew<ScaleBalanceSaveData>("balanceSD"+id);
    }

    public override string ToString()
    {
        return $"SCALE {id} {saveData.ToString()}";
    }
}
