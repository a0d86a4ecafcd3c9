/// <summary>
/// Switches of the prediction fights: whether every event, or only the boss, is known in
/// advance for sure (its prediction fixes the event).
/// </summary>
public static class PredictionBattleHandler
{
    public static bool ALL_EVENTS_DETERMINISTIC = false;
    public static bool BOSS_IS_DETERMINISTIC = true;
}
