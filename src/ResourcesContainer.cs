using System;

/// <summary>
/// The village's stock of one resource type. currentValue is the stock, including what was added
/// today (addedValue); reservedValue is promised to buildings and not available any more until it
/// is committed (spent) or unreserved.
/// </summary>
public class ResourcesContainer
{
    /// <summary>
    /// The saved values of a container.
    /// </summary>
    [Serializable]
    public class SaveData
    {
        public int currentValue;
        public int reservedValue;
        public int addedValue;
        public bool discoveredOnce;
    }

    public static bool ALL_VERBOSE = false;

    public SaveData saveData = new SaveData();

    public ResourceType ResourceType { get; private set; }

    public ResourcesContainer(ResourceType type)
    {
        ResourceType = type;
    }

    public int currentValue
    {
        get { return saveData.currentValue; }
    }

    public int addedValue
    {
        get { return saveData.addedValue; }
        set { saveData.addedValue = value; }
    }

    public bool discoveredOnce
    {
        get { return saveData.discoveredOnce; }
        set { saveData.discoveredOnce = value; }
    }

    /// <summary>
    /// What can still be spent or reserved: the stock minus the reservations.
    /// </summary>
    public int Available
    {
        get { return saveData.currentValue - saveData.reservedValue; }
    }

    /// <summary>
    /// Available without what was added today.
    /// </summary>
    public int CurrentWithoutAdded
    {
        get { return Available - saveData.addedValue; }
    }

    public bool Has(int amount)
    {
        return Available >= amount;
    }

    public bool HasReserved(int amount)
    {
        return saveData.reservedValue >= amount;
    }

    /// <summary>
    /// Adds to the stock, limited by the village's resource cap. Unless forceImmediate, the amount
    /// also counts as added today.
    /// </summary>
    public void Add(int amount, bool forceImmediate)
    {
        int newValue = Game.I.resourcesHandler.CheckAgainstCap(saveData.currentValue, amount, ResourceType);
        int added = newValue - saveData.currentValue;
        if (ALL_VERBOSE) UnityEngine.Debug.Log($"{ResourceType.name}: add {amount} ({added} within cap)");
        saveData.currentValue = newValue;
        if (!forceImmediate && added > 0)
        {
            saveData.addedValue += added;
        }
        if (amount > 0)
        {
            saveData.discoveredOnce = true;
        }
    }

    /// <summary>
    /// Takes the amount out of the stock straight away, without a reservation.
    /// </summary>
    public void RemoveDirectly(int amount)
    {
        if (ALL_VERBOSE) UnityEngine.Debug.Log($"{ResourceType.name}: remove {amount}");
        saveData.currentValue -= amount;
        if (saveData.addedValue > saveData.currentValue)
        {
            saveData.addedValue = Math.Max(0, saveData.currentValue);
        }
    }

    public void Reserve(int amount)
    {
        if (ALL_VERBOSE) UnityEngine.Debug.Log($"{ResourceType.name}: reserve {amount}");
        saveData.reservedValue += amount;
    }

    public void Unreserve(int amount)
    {
        if (ALL_VERBOSE) UnityEngine.Debug.Log($"{ResourceType.name}: unreserve {amount}");
        saveData.reservedValue = Math.Max(0, saveData.reservedValue - amount);
    }

    /// <summary>
    /// Spends a reserved amount: it leaves both the reservation and the stock.
    /// </summary>
    public void CommitReserved(int amount)
    {
        if (ALL_VERBOSE) UnityEngine.Debug.Log($"{ResourceType.name}: commit {amount}");
        saveData.reservedValue = Math.Max(0, saveData.reservedValue - amount);
        saveData.currentValue -= amount;
    }

    public void ForceCurrentValue(int value)
    {
        saveData.currentValue = value;
    }

    /// <summary>
    /// A new day: what was added yesterday is now plain stock.
    /// </summary>
    public void ClearToday()
    {
        saveData.addedValue = 0;
    }

    public void Clear()
    {
        saveData.currentValue = 0;
        saveData.reservedValue = 0;
        saveData.addedValue = 0;
        saveData.discoveredOnce = false;
    }

    public override string ToString()
    {
        return $"{ResourceType.name}: current {saveData.currentValue}, reserved {saveData.reservedValue}, added {saveData.addedValue}, available {Available}";
    }
}
