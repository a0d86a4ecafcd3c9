/// <summary>
/// Saves the PlayerGameDetails of the story. Connected to the live details, so loading writes
/// straight into them; GetValues then stamps the save version read.
/// </summary>
public class PlayerGameDetailsData : AbstractSaveData
{
    private const string KEY = "playerGameDetails";

    /// <summary>
    /// Version of the save layout written by this build.
    /// </summary>
    public const int SAVE_VERSION = 1;

    private PlayerGameDetails details;
    private bool loaded;

    public void Connect(PlayerGameDetails playerGameDetails)
    {
        details = playerGameDetails;
    }

    public void SetValues(PlayerGameDetails playerGameDetails)
    {
        details = playerGameDetails;
        details.saveData.saveVersion = SAVE_VERSION;
    }

    public void GetValues(PlayerGameDetails playerGameDetails)
    {
        if (!loaded)
        {
            UnityEngine.Debug.LogWarning("No player details in the save");
        }
    }

    public void Save()
    {
        SS.SetSerialized(KEY, details);
    }

    public void Load()
    {
        loaded = SS.PopulateSerialized(KEY, details);
    }

    public override string ToString()
    {
        return details == null ? "Player: -" : $"Player: {details.playerElderName} ({details.difficulty})";
    }
}
