/*
 * Saves and restores a running game by pairing each live subsystem with a data object that holds a
 * copy of its state. A save copies values from the game into every data object, then has each one
 * write itself to the save system. A load works the other way: it first reads all data objects,
 * then pushes their values back into the game in order of dependency, and some of these steps run
 * as coroutines. Initialise must run before either, because it creates the data objects and sizes
 * them from the current game. The named-slot helpers switch the save key to a named slot and then
 * back to "game".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SaveGameData: AbstractSaveData
{
    private RandomData randomData;
    private PlayerGameDetailsData playerGameDetailsData;
    private GameControllerData gameControllerData;
    public InGameDefinitionsData GameDefsData;
    private ScalesHandlerData scalesHandlerData;
    private MapControllerData mapControllerData;
    private EventControllerData eventControllerData;
    private BuildingHandlerData buildingHandlerData;
    private ResourcesHandlerData resourcesHandlerData;
    private ResearchHandlerData _researchHandlerData;
    private CreaturesHandlerData creaturesHandlerData;
    private ElderDefinitionHandlerData elderDefinitionHandlerData;
    /// <summary>
    /// True only while a load is running, whether it is a full load or the player-details-only
    /// load.
    /// </summary>
    public bool CurrentlyLoading;
    /// <summary>
    /// Static, so other code can read the version of the last loaded save once Load has stored it.
    /// </summary>
    public static int loadedSaveVersion;

    public void Initialise(Game gameController)
    {
        randomData = new RandomData();
        playerGameDetailsData = new PlayerGameDetailsData();
        gameControllerData = new GameControllerData();
        GameDefsData = new InGameDefinitionsData();
        // When grid generation at Awake is skipped, the map data is sized for zero terrains and
        // the map controller is not queried.
        mapControllerData = new MapControllerData(Grid.SKIP_GRID_GENERATION_AT_AWAKE ? 0 : gameController.mapController.GetAllInnerTerrains().Count);
        // Sized from the current balance count. ScalesHandlerData indexes its arrays by balance
        // position, so the count must not grow before a save.
        scalesHandlerData = new ScalesHandlerData(gameController.scalesHandler.AllBalances.Count);
        eventControllerData = new EventControllerData();
        buildingHandlerData = new BuildingHandlerData();
        resourcesHandlerData = new ResourcesHandlerData();
        _researchHandlerData = new ResearchHandlerData();
        creaturesHandlerData = new CreaturesHandlerData();
        elderDefinitionHandlerData = new ElderDefinitionHandlerData();
    }

    /// <summary>
    /// Round-trip check of the random generator. The state is saved before the three draws, so
    /// after clearing and loading, the same three draws must give the same values (for example 4,
    /// 7, 1 both before and after).
    /// </summary>
    public IEnumerator Test(Game gameController)
    {
        Save(gameController);
        SS.Save();

        Debug.Log("BEFORE LOAD:");
        int rnd1 = gameController.cRandom.Int(10);
        Debug.Log($"Random value: {rnd1}");
        int rnd2 = gameController.cRandom.Int(10);
        Debug.Log($"Random value: {rnd2}");
        int rnd3 = gameController.cRandom.Int(10);
        Debug.Log($"Random value: {rnd3}");
        Debug.Log($"Random call count: {gameController.cRandom.CallCount}");

        // The game is cleared before loading so that loaded values are not mixed with leftover
        // state.
        yield return gameController.ClearGame();

        SS.Load();
        yield return Load(gameController, default);

        Debug.Log("AFTER LOAD:");
        int rnd1_ = gameController.cRandom.Int(10);
        Debug.Log($"Random value: {rnd1_}");
        int rnd2_ = gameController.cRandom.Int(10);
        Debug.Log($"Random value: {rnd2_}");
        int rnd3_ = gameController.cRandom.Int(10);
        Debug.Log($"Random value: {rnd3_}");
        Debug.Log($"Random call count: {gameController.cRandom.CallCount}");

        if(rnd1_ != rnd1 || rnd2_ != rnd2 || rnd3_ != rnd3)
            Debug.LogError("ERROR WITH RANDOMIZATION AFTER LOADING!");
    }

    /// <summary>
    /// Writes only to the save system; the caller commits it with SS.Save, as Test and
    /// SaveNamedGame do. skipPreSave skips syncing positions, and skipSaveProfile is passed on to
    /// the profile's has-game flag.
    /// </summary>
    public void Save(Game gameController, bool skipSaveProfile = false, bool skipPreSave = false)
    {
        if (!skipPreSave)
        {
            PreSave();
        }
        // Every data object receives its values before any of them writes, so all entries describe
        // the same moment of the game.
        playerGameDetailsData.Connect(gameController.playerGameDetails);
        randomData.SetValues(gameController.cRandom);
        playerGameDetailsData.SetValues(gameController.playerGameDetails);
        gameControllerData.SetValues(gameController);
        scalesHandlerData.SetValues(gameController.scalesHandler);
        eventControllerData.SetValues(gameController.eventController);
        mapControllerData.SetValues(gameController.mapController);
        buildingHandlerData.SetValues(gameController.buildingsHandler);
        resourcesHandlerData.SetValues(gameController.resourcesHandler);
        _researchHandlerData.SetValues(gameController.researchHandler);
        creaturesHandlerData.SetValues(gameController.creaturesHandler);
        elderDefinitionHandlerData.SetValues(gameController.elderDefinitionHandler);

        randomData.Save();
        playerGameDetailsData.Save();
        gameControllerData.Save();
        GameDefsData.Save();
        scalesHandlerData.Save();
        eventControllerData.Save();
        mapControllerData.Save();
        buildingHandlerData.Save();
        resourcesHandlerData.Save();
        _researchHandlerData.Save();
        creaturesHandlerData.Save();
        elderDefinitionHandlerData.Save();

        gameController.PlayerProfileData.SetProfilePlayTime(Game.I.playTimeHandler.ProfilePlayTime);
        // Marks the profile as having a game to load, which HasGameToLoad reports later.
        gameController.PlayerProfileData.SetHasGameToLoad(true, skipSaveProfile);

        Print($"SAVED game {gameController.saveSystemGame.ActualSaveKey}");
    }

    public void Print(string prefix)
    {
        string str = "";
        str += $"{prefix} SUCCESSFUL:";
        str += $"\n{gameControllerData}";
        str += $"\n\n{randomData}";
        str += $"\n\n{eventControllerData}";

        if (DConfig.I.savedStateVerbose)
        {
            Debug.Log(str);
        }
    }

    public void TestPrintSavegame()
    {
        (SS as JSONSaveSystem).TestReadJSON();
    }

    /// <summary>
    /// Restores only the player details and leaves the rest of the game untouched. It has no yield
    /// before its end, so it finishes on its first step.
    /// </summary>
    public IEnumerator LoadPlayerGameDetailsOnly(Game gameController)
    {
        CurrentlyLoading = true;
        playerGameDetailsData.Connect(gameController.playerGameDetails);
        playerGameDetailsData.Load();
        playerGameDetailsData.GetValues(gameController.playerGameDetails);
        CurrentlyLoading = false;
        yield break;
    }
    
    public IEnumerator Load(Game gameController, Ref<bool> loadCompleted)
    {
        CurrentlyLoading = true;
        // Need "cachedTerrains" but no instances
        mapControllerData.Connect(gameController.mapController);
        playerGameDetailsData.Connect(gameController.playerGameDetails);
        eventControllerData.Connect(gameController.eventController);

        // All data objects read from the save system first. Map loading is a coroutine, and the
        // entries after it are read only when it has finished.
        randomData.Load();
        gameControllerData.Load();
        GameDefsData.Load();
        playerGameDetailsData.Load();
        scalesHandlerData.Load();
        eventControllerData.Load();
        yield return mapControllerData.Load();
        buildingHandlerData.Load();
        resourcesHandlerData.Load();
        _researchHandlerData.Load();
        creaturesHandlerData.Load();
        elderDefinitionHandlerData.Load();

        // With this setting on, the profile stops offering the save once it has been read.
        if (GConfig.I.deleteSaveWhenLoading)
        {
            gameController.PlayerProfileData.SetHasGameToLoad(false);
        }

        // The random generator gets its saved state before the rest of the game is rebuilt.
        randomData.GetValues(gameController.cRandom);
        playerGameDetailsData.GetValues(gameController.playerGameDetails);
        gameController.difficultyHandler.RegisterCurrentModifiers();
        // The story's balance version decides the buildings' data and the calendar it reads.
        yield return gameController.experimentalHandler.ReadRuntimeBalance();
        // Read after player details are applied, because the version comes from their save data.
        loadedSaveVersion = gameController.playerGameDetails.saveData.saveVersion;
        Debug.LogError($"Loaded save version: {loadedSaveVersion}");
        elderDefinitionHandlerData.GetValues(gameController.elderDefinitionHandler);
        gameControllerData.GetValues(gameController);
        scalesHandlerData.GetValues(gameController.scalesHandler);
        yield return eventControllerData.GetValues(gameController.eventController);
        yield return mapControllerData.GetValues(gameController.mapController);
        yield return buildingHandlerData.GetValues(gameController.buildingsHandler);
        resourcesHandlerData.GetValues(gameController.resourcesHandler);
        _researchHandlerData.GetValues(gameController.researchHandler);
        // Creatures come last among the handlers and receive the map and building handlers, which
        // the steps above have already restored.
        yield return creaturesHandlerData.GetValues(gameController.creaturesHandler, gameController.mapController, gameController.buildingsHandler);

        gameController.statisticsHandler.LoadStatistics(StatisticScope.Game);

        // Post-load initialisation runs only after every handler has its values, and research
        // points are refreshed after it.
        yield return gameController.InitialisePostLoad();

        gameController.researchHandler.RefreshCurrentPoints();

        Print($"LOAD game {gameController.saveSystemGame.ActualSaveKey}");
        CurrentlyLoading = false;
        // Tells the caller that every step, including post-load initialisation, has finished.
        loadCompleted.Set(true);
    }

    private void CheckValues(Game gameController)
    {
        foreach (ResourcesContainer cont in gameController.resourcesHandler.resourceContainers.Values)
        {
            Debug.Log(cont);
        }
    }

    // TOOLS
    public bool HasGameToLoad(int slot = -1)
    {
        // Returns false when loading is disabled. Otherwise it asks the profile, and any exception
        // from that call is logged and treated as no game.
        if (!GConfig.I.enableLoading)
            return false;
        // Note... When resetting the app (double-meteor) PlayerProfileData instance here is null. WHY???
        try
        {
            return Game.I.PlayerProfileData.HasGameToLoad(slot);
        }
        catch (Exception)
        {
            Debug.LogError("Error when checking HasGameToLoad");
            return false;
        }

    }

    public IEnumerator Delete()
    {
        // Clears the profile's has-game flag and waits for that before deleting the save data.
        yield return Game.I.PlayerProfileData.SetHasGameToLoadCO(false, false);
        SS.Delete();
    }

    public bool HasNamedGame(string saveGameName)
    {
        ISaveSystem ss = Game.I.saveSystemGame;
        // A named save lives under "game_" plus its name, so "test" becomes "game_test". The key
        // is reset to "game" afterwards so that later default saves do not land in the named slot.
        ss.ForceSaveKey("game_" + saveGameName);
        bool hasSaveGame = ss.ExistsFile();
        ss.ForceSaveKey("game");
        return hasSaveGame;
    }

    public bool LoadNamedGame(string saveGameName)
    {
        ISaveSystem ss = Game.I.saveSystemGame;
        string key = "game_" + saveGameName;
        ss.ForceSaveKey(key);
        bool hasSaveGame = ss.ExistsFile();
        if (hasSaveGame)
        {
            Debug.LogWarning("Loading immediate savegame: " + key);
            // The immediate load runs while the named key is still forced; the key is restored
            // only after this call returns.
            Game.I.startGameController.LoadGame_Immediate();
        }
        else
        {
            Debug.LogWarning("No savegame found: " + key);
        }
        ss.ForceSaveKey("game");
        return hasSaveGame;
    }

    public bool DecriptNamedGame(string saveGameName)
    {
        ISaveSystem ss = Game.I.saveSystemGame;
        string key = "game_" + saveGameName;
        ss.ForceSaveKey(key);
        bool hasSaveGame = ss.ExistsFile();
        if (hasSaveGame)
        {
            Debug.LogWarning("Loading immediate savegame: " + key);
            // Works like LoadNamedGame except that it passes true to the immediate load.
            Game.I.startGameController.LoadGame_Immediate(true);
        }
        else
        {
            Debug.LogWarning("No savegame found: " + key);
        }
        ss.ForceSaveKey("game");
        return hasSaveGame;
    }

    public void SaveNamedGame(string saveGameName)
    {
        ISaveSystem ss = Game.I.saveSystemGame;
        ss.ForceSaveKey("game_" + saveGameName);
        Save(Game.I);
        ss.Save();
        ss.ForceSaveKey("game");
    }

    public void Copy(string saveGameName, string newName)
    {
        ISaveSystem ss = Game.I.saveSystemGame;
        // Unlike the other named-slot helpers, this uses the key as given, without the "game_"
        // prefix, and copies nothing if that file does not exist.
        ss.ForceSaveKey(saveGameName);
        if (ss.ExistsFile())
        {
            ss.CopyTo(newName);
        }
        ss.ForceSaveKey("game");
    }

    public void Clear()
    {
        GameDefsData.Clear();
    }

    public void PreSave()
    {
        // Copies the current world position into the field used for saving.
        Game.I.WorldPosForSaving = Game.I.WorldPos;

        foreach (Creature c in Game.I.creaturesHandler.GetAllCreatures())
        {
            // A null entry is logged and skipped, so the save carries on.
            if (c == null)
            {
                Debug.LogError("Trying to save a null creature... skip");
            }
            else
            {
                // Stores each creature's current transform position as its own position, so the
                // save records where it stands now.
                c.SetPos(c.tr.position);
            }
        }
    }
}
