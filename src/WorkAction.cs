/// <summary>
/// What a building (and its workers) is doing. NONE is 0, so an unset action reads as none.
/// </summary>
public enum WorkAction
{
    NONE = 0,
    Use,
    Build,
    Plant,
    Rebuild,
    Repair,
    Dismantle,
    ClearRuins,
    Task,
    Growth,
    TrainProfession,
    CureCSS,
    CureBSS,
    Execution,
    CorpseBury,
    Exile,
    Pyre,
    Imprison,
    CheckGinormousStatus
}
