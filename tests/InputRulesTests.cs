using System.IO;
using UnityEngine;
using Xunit;

public class InputRulesTests
{
    // A key rebound on the options' binding row (its value goes to OConfig and to StaticInput) takes over
    // the game input at once: Return no longer accepts the pass-day question, the new key does; and the
    // saved options bring the binding back at the next start, and only to the player who saved them.
    [Fact]
    public void AReboundKeyDrivesItsInputAndComesBackWithTheSavedOptions()
    {
        string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-input-" + System.Guid.NewGuid().ToString("N"));
        using (GameSession session = NewStory.Start(dataPath))
        {
            OConfig.Instance.KeyBindings_Keyboard[(int)GameInput.accept] = (int)KeyCode.Y;
            StaticInput.SetBinding(GameInput.accept, (SharedKey)(int)KeyCode.Y, InputSystem.MouseAndKeyboard);
            Game.I.optionsGenerator.ConfirmOptions();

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
