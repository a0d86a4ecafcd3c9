/*
 * Displays one high score list and turns tab clicks into filter changes. Initialise fills the row
 * array, hooks up the difficulty, source and elder tab groups, and binds the elder tabs to elder
 * definitions. Each tab handler sets one part of the handler's filter and asks it to reload.
 * ShowHighscores then fills the rows and marks the current run's entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighscoresScreen : MessagePanel {
    
    /// <summary>
    /// Row components found under this object. Their count is NScores, which sets how many scores
    /// the handler loads and saves.
    /// </summary>
    HighscoreInstance[] instances;

    public TabButtonsGroup difficultyTabsGroup;
    public TabButtonsGroup sourceTabsGroup;
    public TabButtonsGroup eldersTabsGroup;

    private List<HighscoreFilterButton> buttonsDifficulty;
    private List<HighscoreSourceButton> buttonsSource;
    private List<HighscoreSourceButton> buttonsElders;
    
    public static bool VERBOSE_END_FLOW => HighscoreHandler.VERBOSE;
    
    public override void Initialise()
    {
        base.Initialise();
        instances = gameObject.GetComponentsInChildren<HighscoreInstance>();
        instances.ForEach(x => x.Initialise());
        
        difficultyTabsGroup.onTabSelection += HandleDifficultySelection;
        difficultyTabsGroup.Initialise();
        
        sourceTabsGroup.onTabSelection += HandleSourceSelection;
        sourceTabsGroup.Initialise();
        
        eldersTabsGroup.onTabSelection += HandleElderDefSelection;
        eldersTabsGroup.Initialise();

        eldersTabsGroup.SetActive(HighscoreFilter.SEPARATE_LEADERBOARD_PER_ELDER);
        
        var elders = Game.I.elderDefinitionHandler.GetAllElderDefinitions();
        // The i-th elder tab is bound to the i-th elder definition and shown, and the tabs past
        // the last elder are hidden in the next loop.
        for (int i = 0; i < elders.Count; i++)
        {
            var elderDef = elders[i];
            eldersTabsGroup.buttons[i].tabGroupIndex = i;
            eldersTabsGroup.buttons[i].GetComponent<HighscoreElderButton>().SetElder(elderDef);
            eldersTabsGroup.buttons[i].gameObject.SetActive(true);
        }

        for (int i = elders.Count; i < eldersTabsGroup.buttons.Count; i++)
        {
            eldersTabsGroup.buttons[i].gameObject.SetActive(false);
        }
    }

    void HandleDifficultySelection(TabButton tabButton)
    {
        var filterButton = tabButton.GetComponent<HighscoreFilterButton>();
        var difficulty = filterButton.filterTag;
        Game.I.highScoreHandler.SetHighScoreDifficulty(HighScore.DifficultyToLeaderboardTag( difficulty ) );
        Game.I.highScoreHandler.ShowHighScores();
    }

    void HandleSourceSelection(TabButton tabButton)
    {
        var filterButton = tabButton.GetComponent<HighscoreSourceButton>();
        var source = filterButton.source;
        Game.I.highScoreHandler.SetHighScoreSource(source);
        Game.I.highScoreHandler.ShowHighScores();
    }

    void HandleElderDefSelection(TabButton tabButton)
    {
        var filterButton = tabButton.GetComponent<HighscoreElderButton>();
        var elderDef = filterButton.elderDef;
        Game.I.highScoreHandler.SetHighScoreElder(elderDef.ID);
        Game.I.highScoreHandler.ShowHighScores();
    }

    public int NScores => instances.Length;

    public override void CloseMessage(bool forceClear = false)
    {
        if (VERBOSE_END_FLOW)
        {
            Cat.Debug.Log($"[End] CLOSE HIGHSCORES SCREEN");
        }
        base.CloseMessage(forceClear);

        // Closing also changes the music, but only in the main menu phase.
        if (Game.I.gamePhase == Game.GamePhase.MAIN_MENU) {
            Game.I.musicController.SetLounge(false);
        }
    }

    /// <summary>
    /// A null list leaves the rows as they are.
    /// </summary>
    public void ShowHighscores(List<HighScore> highscores, HighScore currentHighscore, bool showAvatarIcons)
    {
        if (highscores == null)
        {
            return;
        }

        bool hasCurrentScore = (currentHighscore != null);

        bool found = false;
        for (int i = 0; i < highscores.Count; i++)
        {
            HighScore hs = highscores[i];

            // Matching is done by equal timestamp, not by reference.
            bool isCurrent = hasCurrentScore && hs != null && hs.timestamp == currentHighscore.timestamp;

            if ( isCurrent)
            {
                found = true;
            }
            instances[i].SetHighscore(hs, i, isCurrent, showAvatarIcons);
            
            // If the last row is reached without a match, that row is overwritten with the current
            // run's score and its rank is replaced by an ellipsis. This lets the player still see
            // a score that ranks below the shown list. It only happens when the list is at least
            // as long as the row array.
            if (hasCurrentScore && i == instances.Length -1  && !found)
            {
                instances[i].SetHighscore(currentHighscore, i, true	, showAvatarIcons);
                instances[i].orderText.Text = "...";
            }
        }
    }

    public void ClearHighscores()
    {
        for (int i = 0; i < instances.Length; i++)
        {
            instances[i].Clear();
        }
    }
}
