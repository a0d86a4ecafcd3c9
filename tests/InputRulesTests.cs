using System.IO;
using UnityEngine;
using Xunit;

public class InputRulesTests
{
    // A key rebound on the options' keyboard bindings (click the row, press the new key, apply) takes over
    // the game input: Return no longer accepts the pass-day question, the new key does; and the
    // saved options bring the binding back at the next start, and only to the player who saved them.
    [Fact]
    public void AReboundKeyDrivesItsInputAndComesBackWithTheSavedOptions()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-input-" + System.Guid.NewGuid().ToString("N"));
        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            string rows = session.Run("click BtnOptions", "frames 30", "click TabControls", "frames 5", "click BtnKeyboardBindings", "frames 5", "show");
            Assert.Contains("KeyboardArea/Column1/Option_bind_accept/Key: Return", rows);
            Assert.Contains("Option_bind_passTurn/Key: Space", rows);

            string rebound = session.Run("click Option_bind_accept", "frames 2", "key Y", "frames 2", "click BtnApply", "frames 2", "show");
            Assert.Contains("Option_bind_accept/Key: Y", rebound);
            session.Run("click BtnCloseBindings", "click OptionsMessage/BtnBack", "frames 5");
            session.NewGame();
            Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);

            Assert.Contains("ConfirmationMessage/Yes", session.Run("click NextDayButton", "frames 30", "show"));
            session.Run("key Return", "frames 200");
            Assert.Equal(1, Game.CurrentDay);
            session.Run("key Y", "frames 400");
            Assert.Equal(2, Game.CurrentDay);
        }

        using (GameSession session = new GameSession(dataPath: dataPath))
        {
            Assert.Equal((SharedKey)(int)KeyCode.Y, StaticInput.GetBinding(GameInput.accept, InputSystem.MouseAndKeyboard));
            Assert.Equal(SharedKey.Space, StaticInput.GetBinding(GameInput.passTurn, InputSystem.MouseAndKeyboard));
        }

        // Another player's options (a fresh data folder) keep the default key.
        using (GameSession session = new GameSession())
        {
            Assert.Equal(SharedKey.Return, StaticInput.GetBinding(GameInput.accept, InputSystem.MouseAndKeyboard));
        }
    }
}
