/// <summary>
/// The moves a MoveActionMiniAnimation can order a creature to do.
/// </summary>
public enum CreatureMoveAction
{
    IDLE,
    WANDER,
    WANDER_NO_PAUSE,
    WANDER_SCARED,
    WANDER_HOME,
    TRAVEL_HOME,
    GO_INSIDE_SHARED,
    GO_INSIDE_BUILDING,
    GO_OUTSIDE_SHARED,
    GO_OUTSIDE_BUILDING
}
