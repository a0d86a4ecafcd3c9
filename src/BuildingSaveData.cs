using System;

/// <summary>
/// What is saved of a building: its identity, hit points, depletion cap, current action, and the
/// creatures bound to it (by UID). BuildingsHandler adds the placement and state it needs to rebuild
/// the building on load.
/// </summary>
[Serializable]
public class BuildingSaveData
{
    public int UID;
    public int DefID;
    public int CurrentHitPoints;
    public int Cap;
    public bool nolockWorker;
    public ActionChoice actionChoice = new ActionChoice();
    public int[] TargetCreatureUIDs = new int[0];
    public int[] PlacedInsideUIDs = new int[0];

    // Filled by BuildingsHandler when saving.
    public int terrainIndex = -1;
    public BuildingState state;
    public int currentBuildingStage;
    public int currentProductionStage;
    public int currentExchangeId;
    public bool activated;
    public bool weWantThisActivated;
    public int[] WorkerUIDs = new int[0];
    public int InputCreatureUID;
    public int ActionBuildingDefID;
    public int[] SpecialStateIDs = new int[0];
    public int[] SpecialStateTurns = new int[0];
}
