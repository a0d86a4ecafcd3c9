using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as play does, in a data folder of its own, and drives it with the player's typed lines.
/// </summary>
public sealed class GameSession : IDisposable
{
    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameSession(bool keepData = false, string dataPath = null)
    {
        if (dataPath != null)
        {
            DataPath = dataPath;
        }
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        EngineLoop.Reset();
        Assert.True(Program.Boot(), "the game did not get ready");
    }

    /// <summary>
    /// Runs the typed lines and gives back what they printed.
    /// </summary>
    public string Run(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in lines)
            {
                Program.Execute(line);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// From the title, as a player does: a key, the slot menu's play, the new game menu's play; then day 1.
    /// </summary>
    public string NewGame()
    {
        return Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100", "click NewGameMenu/BtnPlay", "frames 200");
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }
}
