using UnityEngine;

/// <summary>
/// Saves the Game's own state: its payload (end of game, narrations met, view centre), the day
/// and the number of turns played.
/// </summary>
public class GameControllerData : AbstractSaveData
{
    private GameControllerSaveData saveData = new GameControllerSaveData();
    private int currentDay;
    private int currentTurn;

    public void SetValues(Game game)
    {
        saveData = game.saveData;
        // The view centre is kept in whole world units.
        saveData.ViewCenterX = Mathf.RoundToInt(game.WorldPosForSaving.x);
        saveData.ViewCenterY = Mathf.RoundToInt(game.WorldPosForSaving.y);
        currentDay = Game.CurrentDay;
        currentTurn = Game.CurrentTurn;
    }

    public void GetValues(Game game)
    {
        game.saveData = saveData;
        game.WorldPosForSaving = new Vector3(saveData.ViewCenterX, saveData.ViewCenterY, game.WorldPos.z);
        Game.CurrentDay = currentDay;
        Game.CurrentTurn = currentTurn;
    }

    public void Save()
    {
        SS.SetSerialized("gameController", saveData);
        SS.SetInt("currentDay", currentDay);
        SS.SetInt("currentTurn", currentTurn);
    }

    public void Load()
    {
        saveData = SS.GetSerializedOrNew<GameControllerSaveData>("gameController");
        currentDay = SS.GetInt("currentDay", 1);
        currentTurn = SS.GetInt("currentTurn", 0);
    }

    public override string ToString()
    {
        return $"Game: day {currentDay}, turn {currentTurn}, ended {saveData.gameEnded}, won {saveData.gameWon}";
    }
}
