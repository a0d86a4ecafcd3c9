/// <summary>
/// Holds the player's advanced interaction modes. ForceActionOn lets an action take workers away
/// from other jobs.
/// </summary>
public static class AdvancedInteractionHandler
{
    public static bool ForceActionOn { get; set; }
}
