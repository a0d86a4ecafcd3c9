/// <summary>
/// Serializable save record of game-end flags, seen narration keys and view centre coordinates.
/// </summary>
[System.Serializable]
public class GameControllerSaveData : ISaveData
{
	public bool gameEnded;
	public bool gameWon;
	public string[] encounteredNarrationKeys;
	public bool postEndGame;
	public bool lostAtLeastOneEvent;
	public int ViewCenterX;
	public int ViewCenterY;
}
