using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as play does, in a data folder of its own, and drives it with the player's typed lines.
/// </summary>
public sealed class GameSession : IDisposable
{
    private static readonly HashSet<string> dataFolders = new HashSet<string>();

    static GameSession()
    {
        AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
        {
            foreach (string folder in dataFolders)
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        };
    }

    public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameSession(string dataPath = null)
    {
        if (dataPath != null)
        {
            DataPath = dataPath;
        }
        Directory.CreateDirectory(DataPath);
        dataFolders.Add(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        EngineLoop.Reset();
        // The program boots once a run: a boot after another finds the new scene's GConfig, loads the resources
        // into an empty cache and has no tutorial story on.
        typeof(GConfig).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, default(Ref<GConfig>));
        ((Dictionary<string, ResourceType>)typeof(ResourcesHandler).GetField("resTypeCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Config.IN_TUTORIAL_ANY = false;
        // As a program started afresh: the mouse is the input system until a key is pressed.
        StaticInput.SwitchInputSystem(InputSystem.Mouse);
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
        string shown = Run("key Space", "frames 100", "click CurrentSlotMenu/BtnPlay", "frames 100", "click NewGameMenu/BtnPlay", "frames 200");
        Assert.Equal(Game.GamePhase.PLAY_TIME, Game.I.gamePhase);
        return shown;
    }

    /// <summary>
    /// A game started as play starts it, with a new story on its first day.
    /// </summary>
    public static GameSession StartNewGame(string dataPath = null)
    {
        GameSession session = new GameSession(dataPath);
        session.NewGame();
        return session;
    }

    /// <summary>
    /// The player ends the day (saying yes when asked about idle villagers); gives what the screen shows once the
    /// next day has come.
    /// </summary>
    public string PassDay()
    {
        if (Run("click NextDayButton", "frames 5", "show").Contains("ConfirmationMessage/Yes"))
        {
            Run("click ConfirmationMessage/Yes");
        }
        Run("frames 600");
        // A morning whose workers walk far takes longer.
        for (int i = 0; i < 30 && Game.I.passTurnController.Phase == PassTurnController.TurnPhase.MORNING; i++)
        {
            Run("frames 100");
        }
        return Run("show");
    }

    /// <summary>
    /// The free tiles where the building can stand, within reach (steps from the nearest building of the village), the
    /// nearest first.
    /// </summary>
    public static IEnumerable<MapTerrain> FreeTerrains(string building, int reach = int.MaxValue)
    {
        BuildingDefinition def = Game.I.buildingsHandler.GetDefinitionByName(building);
        List<Building> village = Game.I.buildingsHandler.AllBuildings().ToList();
        Func<MapTerrain, int> distance = t => village.Min(b => Game.I.grid.Norm1Distance(t.cell, b.terrain.cell));
        return Game.I.mapController.GetAllInnerTerrains().Where(t => t.IsFree() && t.IsDefBuildableOn(def) && distance(t) <= reach).OrderBy(distance);
    }

    /// <summary>The wood the village has.</summary>
    public static int Wood()
    {
        ResourcesHandler resources = Game.I.resourcesHandler;
        return resources.GetCurrentResourceValueForType(resources.GetResourceTypeByName("Wood"));
    }

    public void Dispose()
    {
        EngineLoop.Reset();
    }
}
