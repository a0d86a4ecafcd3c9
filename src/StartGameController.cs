using System;
using System.Collections;
using Cat.Localization;
using UnityEngine;

/// <summary>
/// Starts a story: a new one from the new game menu (the chosen elder and difficulty) or the
/// tutorial, or the saved one, from the front end or at once; and deletes the saved story.
/// </summary>
public class StartGameController : MonoBehaviour
{
    public bool IsStarting { get; private set; }

    public void NewGame_FromName_ToLevel()
    {
        StartStory(NewGameCO(false));
    }

    public void NewGame_Tutorial()
    {
        StartStory(NewGameCO(true));
    }

    /// <summary>
    /// The save is read at once, so that a damaged one throws to the caller (the slot menu reports
    /// it) before the story in play is cleared.
    /// </summary>
    public void LoadGame_FromIntro()
    {
        Game.I.saveSystemGame.Load();
        StartStory(LoadGameCO(true));
    }

    /// <summary>
    /// Loads the current save key at once, wherever the game is. The file is read as every save is
    /// (decrypted when GConfig.useEncryption is on); plainFile changes nothing.
    /// </summary>
    public void LoadGame_Immediate(bool plainFile = false)
    {
        StartStory(LoadGameCO(false));
    }

    private void StartStory(IEnumerator flow)
    {
        if (IsStarting)
        {
            return;
        }
        StartCoroutine(StoryCO(flow));
    }

    private IEnumerator StoryCO(IEnumerator flow)
    {
        IsStarting = true;
        yield return flow;
        IsStarting = false;
    }

    private IEnumerator NewGameCO(bool tutorial)
    {
        Game game = Game.I;
        ShowLoading("loading_new_game");
        yield return game.ClearGame();

        if (tutorial)
        {
            GConfig.I.SetupForTutorialGame();
            game.difficultyHandler.SetDifficultyChoice(DifficultyChoice.TUTORIAL);
        }
        else
        {
            GConfig.I.SetupForNormalGame();
        }

        // The details of the new story; the elder and difficulty chosen in the menu stay.
        PlayerGameDetails details = game.playerGameDetails;
        details.saveData = new PlayerGameDetails.SaveData();
        details.saveData.uniqueVersion = VersionChecker.UNIQUE_VERSION;
        // The balance and the calendar of the story's version.
        yield return game.experimentalHandler.ReadRuntimeBalance();
        ElderDefinition elderDef = game.elderDefinitionHandler.GetCurrentElderDefinition();
        details.playerElderName = elderDef.GetPrettyName(true);
        // The hardest difficulty challenges the next mastery level of the elder.
        if (details.difficulty == DifficultyChoice.VERYHARD
            && game.elderDefinitionHandler.additionalElderDefData.TryGetValue(elderDef.ID, out var elderData))
        {
            details.saveData.masteryLevel = elderData.reachedMasteryLevel;
        }

        // Each story rolls from its own seed.
        game.cRandom.Seed = Environment.TickCount & int.MaxValue;
        yield return game.GenerateNewGameCO();
        game.SaveGameData.Initialise(game);
        HistoryHelper.I.StartHistory(false);

        HideLoading();
        yield return game.StartPlayingCO(true);
    }

    private IEnumerator LoadGameCO(bool fromIntro)
    {
        Game game = Game.I;
        ShowLoading("loading_game");
        yield return game.ClearGame();
        GConfig.I.SetupForNormalGame();

        if (!fromIntro)
        {
            game.saveSystemGame.Load();
        }
        game.SaveGameData.Initialise(game);
        yield return game.SaveGameData.Load(game, default);
        HistoryHelper.I.LoadHistory();
        HistoryHelper.I.StartHistory(true);

        HideLoading();
        yield return game.StartPlayingCO(false);
    }

    /// <summary>
    /// Asks before deleting the saved story (question: a text, or null for the default one). Once
    /// deleted, the highscores are shown; closing them ends the flow (see CurrentSlotMenu).
    /// </summary>
    public void OnClickDeleteGame(string question, Action onCancel, bool showScores = true)
    {
        string text = question ?? LocalizationEngine.GetText("question_delete_game");
        Game.I.confirmationMessage.PoseQuestion(text, () => StartCoroutine(DeleteGameCO(showScores)), onCancel, false);
    }

    private IEnumerator DeleteGameCO(bool showScores)
    {
        yield return Game.I.SaveGameData.Delete();
        if (showScores)
        {
            Game.I.highScoreHandler.ShowHighScores();
        }
    }

    private static void ShowLoading(string key)
    {
        if (Game.I.loadingMessage != null)
        {
            Game.I.loadingMessage.ShowLoading(LocalizationEngine.GetText(key));
        }
    }

    private static void HideLoading()
    {
        if (Game.I.loadingMessage != null)
        {
            Game.I.loadingMessage.HideLoading();
        }
    }
}
