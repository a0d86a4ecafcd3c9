/// <summary>
/// A task: a building definition whose building is not built to stand but performed on a terrain
/// (or on the building standing there). It takes the task definition's turns and cost, and when it
/// completes its effect is applied to the terrain.
/// </summary>
public class BuildingTask : ActionLogic
{
    public BuildingTask(ActionDefinition definition) : base(definition)
    {
    }

    /// <summary>
    /// Applies what the task does to the terrain: a terrain change turns the terrain into the
    /// task's terrain definition.
    /// </summary>
    public static void ApplyTaskEffect(BuildingDefinition task, Building building, MapTerrain terrain)
    {
        if (task == null || terrain == null) return;
        switch (task.taskEffectType)
        {
            case TaskEffectType.ChangeTerrain:
                if (ObjectUtils.NotNull(task.autoChangeTerrain))
                {
                    terrain.SetTerrainDefinition(task.autoChangeTerrain);
                }
                break;
        }
        if (building != null)
        {
            building.NeedsRefresh = true;
        }
    }

    /// <summary>
    /// A task building performs its own definition; a building performing another task keeps it
    /// in actionBuildingDef.
    /// </summary>
    public override bool TryPerform(bool pop = false)
    {
        if (building != null && building.actionBuildingDef == null && building.definition.IsTask())
        {
            building.actionBuildingDef = building.definition;
        }
        return base.TryPerform(pop);
    }

    protected override void ApplyEffect(Building b)
    {
        BuildingDefinition taskDef = b.actionBuildingDef != null ? b.actionBuildingDef : b.definition;
        MapTerrain terrain = targetTerrain != null ? targetTerrain : b.terrain;
        ApplyTaskEffect(taskDef, b, terrain);
        b.actionBuildingDef = null;
        if (b.definition.isFakeForAction)
        {
            // A building that stood there only for the task leaves the terrain.
            b.ClearBuilding();
        }
    }
}
