/*
 * Keeps the personal and online high score lists and runs the end-of-game flow. At game end,
 * EndGameCO builds a HighScore from live statistics and sends it to analytics. It then inserts the
 * score into the on-disk top list for its leaderboard, posts it online when enabled, points the
 * shared filter at that leaderboard and opens the screen. The screen's tabs change the filter
 * field through the Set methods and then call ShowHighScores. Initialise must run first, since it
 * sets the save system, the list length taken from the screen and the default filter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Personal lists come from the local save system, and the other two sources are loaded through the
/// online score keeper.
/// </summary>
public enum HighscoreSource {
	BestOfAll,
	BestOfFriends,
	Personal,
}


/// <summary>
/// Identifies one leaderboard view. Its tag also names the keys under which personal lists are
/// saved.
/// </summary>
public struct HighscoreFilter
{
	public HighscoreSource Source;
	public string DifficultyTag;
	public int ElderDefID;
	public int actualUniqueVersion;
	/// <summary>
	/// Off by default, so the version part of every tag is the fixed _200 rather than
	/// LeaderboardVersion.
	/// </summary>
	public static bool SEPARATE_LEADERBOARD_PER_VERSION = false;
	public static bool SEPARATE_LEADERBOARD_PER_ELDER => true;
	/// <summary>
	/// Rounds the version to the nearest hundred, first capping it at LEADERBOARD_UNIQUE_VERSION in
	/// experimental builds. For example, 1249 becomes 12.49, which rounds to 12, giving 1200, and
	/// 1260 gives 1300.
	/// </summary>
	public int LeaderboardVersion => Mathf.RoundToInt(( VersionChecker.EXPERIMENTAL ? Mathf.Min(actualUniqueVersion, VersionChecker.LEADERBOARD_UNIQUE_VERSION) : actualUniqueVersion) / 100f) * 100;

	public HighscoreFilter(HighscoreSource highscoreSource, string difficultyFilterTag, int elderDefID, int actualUniqueVersion)
	{
		Source = highscoreSource;
		DifficultyTag = difficultyFilterTag;
		ElderDefID = elderDefID;
		this.actualUniqueVersion = actualUniqueVersion;
	}

	public string GetLeaderboardTag()
	{
		return GetLeaderboardTag(this);
	}

	/// <summary>
	/// Joins difficulty, elder ID and version with underscores. With the current flags, HARD on
	/// elder 3 gives midhard_3_200.
	/// </summary>
	public static string GetLeaderboardTag(HighscoreFilter filter)
	{
		string leaderboardTag = filter.DifficultyTag;
		if (SEPARATE_LEADERBOARD_PER_ELDER)
		{
			leaderboardTag += $"_{filter.ElderDefID}";
		}

		if (SEPARATE_LEADERBOARD_PER_VERSION)
		{
			leaderboardTag += $"_{filter.LeaderboardVersion}";
		}
		else
		{
			leaderboardTag += $"_200";
		}
		return leaderboardTag;
	}

	public override string ToString()
	{
		return $"{Source}|{this.GetLeaderboardTag()}";
	}
}
public class HighscoreHandler : MonoBehaviour
{
	public static bool DEBUG_FAKE_SCORE = false;
	public static bool VERBOSE = false;

	/// <summary>
	/// Length of every list loaded and saved, equal to the number of rows on the screen.
	/// </summary>
	int maxScoresToShow;
	HighscoreFilter filter;
	/// <summary>
	/// The last score produced by EndGameCO, kept so later views of the same leaderboard can
	/// highlight it.
	/// </summary>
	HighScore currentlyAchievedScore;
	OnlineScoreKeeper onlineScoreKeeper;
	StatisticsHandler statisticsHandler;
	ISaveSystem saveSystem;

	public HighscoresScreen screen;
	public EndScorePanel endScorePanel;


	public void SetHighScoreDifficulty( string difficultyTag)
	{
		difficultyTag = difficultyTag.ToLower();
		filter.DifficultyTag = difficultyTag;
	}

	public void SetHighScoreSource( HighscoreSource highscoreSource)
	{
		filter.Source = highscoreSource;
	}

	public void SetHighScoreElder(int elderDefID)
	{
		filter.ElderDefID = elderDefID;
	}

	public void SetHighScoreVersion(int uniqueVersion)
	{
		filter.actualUniqueVersion = uniqueVersion;
	}

	/// <summary>
	/// The screen is initialised before NScores is read, because its row array is only filled in
	/// its own Initialise. The online keeper exists only if online scores were enabled at this
	/// point.
	/// </summary>
	public void Initialise(ISaveSystem saveSystem) {
		this.saveSystem = saveSystem;
		this.screen.Initialise();
		maxScoresToShow = this.screen.NScores;
		filter.DifficultyTag = HighScore.DifficultyToLeaderboardTag(DifficultyChoice.NORMAL);
		filter.Source = HighscoreSource.Personal;
		filter.ElderDefID = Game.I.elderDefinitionHandler.GetDefaultElder().ID;
		filter.actualUniqueVersion = VersionChecker.LEADERBOARD_UNIQUE_VERSION;

		if (Config.USE_ONLINE_SCORES)
		{
			onlineScoreKeeper = gameObject.AddComponent<OnlineScoreKeeper>();
		}
	}

	public void EndGame()
	{
		StartCoroutine(EndGameCO());
	}

	/// <summary>
	/// Runs the full end flow, then polls every frame until the player closes the high score
	/// screen.
	/// </summary>
	public IEnumerator EndGameAndWaitForCloseCO()
	{
		yield return EndGameCO();
		if (HighscoresScreen.VERBOSE_END_FLOW)
		{
			Cat.Debug.Log("[End] wait for close...");
		}
		while (screen.IsOpen )
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// The score is stored in currentlyAchievedScore before posting so that ShowHighscoresCO can
	/// mark it. The loading message shown below is hidden by ShowHighscoresCO once a list is ready.
	/// </summary>
	public IEnumerator EndGameCO()
	{
		HighScore currentGameScore = RetrieveCurrentGameScore();
		currentlyAchievedScore = currentGameScore ;
		
		AnalyticsHelper.Send("game_ended", new Dictionary<string, object>
		{
			{ "score", currentGameScore.score },
			{ "turn", currentGameScore.turn },
			{ "difficulty", (int) currentGameScore.difficultyChoice },
			{ "mastery", currentGameScore.masteryLevel  },
			{ "win", currentGameScore.win == 1  },
			{ "apocalypseCalledBeforeTurns", currentGameScore.apocalypseCalledBeforeTurns  },
			{ "doomsdayCalled", currentGameScore.doomsdayCalled  },
			{ "totalPlayTime", currentGameScore.totalPlayTime  },
			{ "elderKey", currentGameScore.elderKey  },
			{ "totPipsCurrent", currentGameScore.totPipsCurrent  },
			{ "totBuildingsCurrent", currentGameScore.totBuildingsCurrent  },
			{ "totResourcesCollected", currentGameScore.totResourcesCollected  },
			{ "uniqueVersion", currentGameScore.uniqueVersion }
		}, false);
				
		// Debug option that overwrites name and score with random values after analytics have
		// already received the real ones.
		if (DEBUG_FAKE_SCORE)
		{
			currentGameScore.playerName = CRandom.I.FloatCosmetic() > 0.5f ? "TEST1" : "TEST2";
			currentGameScore.score = (int) (CRandom.I.FloatCosmetic() * 5000);
		}
		
		Game.I.loadingMessage.ShowLoading(Cat.Localization.LocalizationEngine.GetText("posting_highscores"));
		if (HighscoresScreen.VERBOSE_END_FLOW)
		{
			Debug.Log("[End] POST HIGHSCORE OFFLINE");
		}
		// The offline post is awaited first, so the personal list on disk already holds the new
		// score when it is shown below.
		yield return PostHighScoreOfflineCO(currentGameScore);

		
		if (Config.USE_ONLINE_SCORES)
		{
			if (HighscoresScreen.VERBOSE_END_FLOW)
			{
				Debug.Log("[End] POST HIGHSCORE ONLINE");
			}
			yield return PostHighScoreOnlineCO(currentGameScore);
		}
		
		endScorePanel.AssignLatestScore(currentGameScore);
		
		// Switches the view to the personal list for this game's difficulty and elder, so the tags
		// match and the new score is highlighted.
		SetHighScoreDifficulty(HighScore.DifficultyToLeaderboardTag( currentGameScore.difficultyChoice));
		SetHighScoreSource(HighscoreSource.Personal);
		SetHighScoreElder(Game.I.elderDefinitionHandler.GetCurrentElderDefinition().ID);
		SetHighScoreVersion(VersionChecker.LEADERBOARD_UNIQUE_VERSION);
		
		if (HighscoresScreen.VERBOSE_END_FLOW)
		{
			Debug.Log("[End] SHOW HIGHSCORES");
		}
		yield return ShowHighscoresCO();
	}


	/// <summary>
	/// When no game is running, returns the progress score saved by SaveGameProgress instead of
	/// reading statistics.
	/// </summary>
	public HighScore RetrieveCurrentGameScore()
	{
		if (!Game.I.GameIsStarted())
		{
			return LoadGameProgress();
		}
		
		// GetValue reads this field, so it has to be set before any GetValue call below.
		statisticsHandler = Game.I.statisticsHandler;

		int lastRecordedDay = GetValue(ScoreType.Turn);
		
		string playerName = Game.I.playerGameDetails.personaName;
		Texture2D playerIcon = Game.I.playerGameDetails.playerIcon;
		int elderDefID = Game.I.elderDefinitionHandler.GetCurrentElderDefinition().ID;
		DifficultyChoice difficultyChoice = Game.I.difficultyHandler.GetCurrentDifficultyChoice();
		
		int finalScore = ComputeCurrentGameScore();

		// Whole seconds since 1970 UTC, cast to int. The screen uses this value to recognise this
		// run.
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		int timestampCurrentUnix = (int)((System.DateTime.UtcNow - epochStart).TotalSeconds);

		
		return new HighScore
		{
			playerName = playerName,
			score = finalScore,
			turn = lastRecordedDay,
			day = YearController.DayInYearFromAbsDay(lastRecordedDay),
			year = YearController.YearFromAbsDay(lastRecordedDay),
			totalPlayTime = Game.I.playTimeHandler.CurrentStoryTotalPlayTime,
			totResourcesCollected = GetValue(ScoreType.ResourcesProduced),
			totPipsCurrent = GetValue(ScoreType.CurrentPips),
			totBuildingsCurrent = GetValue(ScoreType.CurrentBuildings),
			nPreventedEvents = GetValue( ScoreType.PreventedEvent),
			nResearchUnlocks = GetValue( ScoreType.ResearchUnlock),
			nVanquishedDomains = GetValue( ScoreType.VanquishedDomains),
			win = GetValue(ScoreType.Win),
			apocalypseCalledBeforeTurns = GetValue( ScoreType.ApocalypseCalled),
			userIcon = playerIcon,
			timestamp = timestampCurrentUnix,
			difficultyChoice = difficultyChoice,
			masteryLevel = Game.I.difficultyHandler.CurrentMasteryLevel(),
			elderKey = elderDefID,
			doomsdayCalled = (Game.I.eventController.saveData.apocalypseArrived && (Game.I.eventController.saveData.apocalypseDayStart < GConfig.I.TurnApocalypseForcefullyStarts)),
			uniqueVersion = Game.I.playerGameDetails.saveData.uniqueVersion
		};
	}
	
	/// <summary>
	/// Reads one raw count from statistics or game state. Score weights are applied separately in
	/// ComputeCurrentGameScore.
	/// </summary>
	public int GetValue(ScoreType scoreType)
	{
		switch (scoreType)
		{
			case ScoreType.CurrentPips : return statisticsHandler.GetValue(StatisticScope.Game, StatisticType.C_PIPS_CURRENT, "total");
			case ScoreType.CurrentBuildings : return statisticsHandler.GetValue(StatisticScope.Game, StatisticType.C_BUILDINGS_CURRENT, "total");
			case ScoreType.ResourcesProduced: return statisticsHandler.GetValue(StatisticScope.Game, StatisticType.N_RESOURCES_PRODUCED, "total");
			case ScoreType.Turn : return statisticsHandler.GetValue(StatisticScope.Current, StatisticType.C_DAY_REACHED, "") ;
			case ScoreType.PreventedEvent : return statisticsHandler.GetValue(StatisticScope.Game, StatisticType.N_EVENTS_PREVENTED, "") ;
			case ScoreType.ResearchUnlock : return statisticsHandler.GetValue(StatisticScope.Game, StatisticType.N_BUILDINGS_RESEARCHED, "") ;
			case ScoreType.VanquishedDomains: return Game.I.scalesHandler.AllBalances.Count(x => x.saveData.Destroyed);
			case ScoreType.Win :
				if (Game.I.IsGameWon() && !GConfig.I.demoEnabled ) //demo request : no highscores in demo version
					return 1;
				return 0;
			// Rewards calling the apocalypse early in a won game. With a forced start at turn 100
			// and apocalypseDayStart 70, the value is 30; otherwise it is 0.
			case ScoreType.ApocalypseCalled:
				int apoDay = Game.I.eventController.saveData.apocalypseDayStart;
				bool calledBeforeForcedStart = (apoDay < GConfig.I.TurnApocalypseForcefullyStarts);
				if ( Game.I.IsGameWon() && calledBeforeForcedStart)
					return GConfig.I.TurnApocalypseForcefullyStarts - apoDay; //make it into positive number
				return 0;
		}

		throw new System.ArgumentOutOfRangeException(nameof(scoreType), scoreType, null);
	}

	/// <summary>
	/// Per-unit score weight for each ScoreType, taken from GConfig.I.ScoreParams. Types with no
	/// weight throw.
	/// </summary>
	public float GetMultiplier(ScoreType scoreType)
	{
		switch (scoreType)
		{
			case ScoreType.ResourcesProduced: return GConfig.I.ScoreParams.ScorePerResourceProduced;
			case ScoreType.CurrentBuildings: return GConfig.I.ScoreParams.ScorePerCurrentBuilding;
			case ScoreType.CurrentPips: return GConfig.I.ScoreParams.ScorePerCurrentPips;
			case ScoreType.Turn : return GConfig.I.ScoreParams.ScorePerDay;
			case ScoreType.PreventedEvent : return GConfig.I.ScoreParams.ScorePerPreventedEvent;
			case ScoreType.ResearchUnlock : return GConfig.I.ScoreParams.ScorePerResearchUnlocked;
			case ScoreType.VanquishedDomains: return GConfig.I.ScoreParams.ScorePerVanquishedDomain;
			case ScoreType.Win : return GConfig.I.ScoreParams.ScorePerGameWon;
			case ScoreType.ApocalypseCalled: return GConfig.I.ScoreParams.ScoreParApocalypseCalledDays;
		}

		throw new System.ArgumentOutOfRangeException(nameof(scoreType), scoreType, null);
	}
	
	/// <summary>
	/// Is used to live adapt the current score, which is shown at bottom left
	/// Now also is used to compute the score during the game
	/// </summary>
	public int ComputeCurrentGameScore( bool forAdaptation = false)
	{
		if (Game.I.saveData.postEndGame)
		{
			return 0; //no points after the final judgement
		}
		// Sums count times weight for each type. The live score (forAdaptation true) leaves out
		// win, turns, prevented events, research and the difficulty modifier. For example, 200
		// resources at weight 0.5 plus 10 buildings at weight 2 gives 120 live; with the other
		// terms zero and a modifier of 1.5, the final score is 180.
		float score = 0;
		
		statisticsHandler = Game.I.statisticsHandler;

		//only include in final score (so not in the live score)
		if (!forAdaptation)
			score += GetValue(ScoreType.Win) * GetMultiplier(ScoreType.Win);
		if (!forAdaptation)
			score += GetValue(ScoreType.Turn) * GetMultiplier(ScoreType.Turn);
		if (!forAdaptation)
			score += GetValue(ScoreType.PreventedEvent) * GetMultiplier(ScoreType.PreventedEvent);
		if (!forAdaptation)
			score += GetValue(ScoreType.ResearchUnlock) * GetMultiplier(ScoreType.ResearchUnlock);
		
		score += GetValue(ScoreType.ResourcesProduced) * GetMultiplier(ScoreType.ResourcesProduced);
		score += GetValue(ScoreType.CurrentBuildings) * GetMultiplier(ScoreType.CurrentBuildings);
		score += GetValue(ScoreType.CurrentPips) * GetMultiplier(ScoreType.CurrentPips);
		score += GetValue(ScoreType.VanquishedDomains) * GetMultiplier(ScoreType.VanquishedDomains);
		score += GetValue(ScoreType.ApocalypseCalled) * GetMultiplier(ScoreType.ApocalypseCalled);
		
		//difficulty
		if (!forAdaptation)
		{
			score *= Game.I.difficultyHandler.DifficultyThreatModifier;
		}

		// Rounds down, so 180.9 becomes 180.
		return Mathf.FloorToInt(score);
	}


	/// <summary>
	/// Runs the fetch on the online keeper's own coroutine runner. Failures are only logged when
	/// VERBOSE is set, not raised.
	/// </summary>
	private IEnumerator LoadHighScoresOnlineCO(HighscoreResult result, HighscoreFilter filter, int maxScoresToShow)
	{
		yield return onlineScoreKeeper.StartCoroutine(onlineScoreKeeper.GetScoresCO(result, filter, maxScoresToShow));

		if (onlineScoreKeeper.GetLastWasError())
		{
			if (VERBOSE)
			{
				Debug.LogWarning( $"LoadHighScoresOnlineCO error: Could not retrieve online scores for {filter.Source}");
			}
		}
		else
		{
			if (VERBOSE)
			{
				Debug.Log($"Online score: retrieved scores N {result.highscores.Count}");
			}
		}
	}

	/// <summary>
	/// Reads slots 0 to maxScoresToShow - 1 for the filter's tag and adds each result, so the list
	/// holds exactly maxScoresToShow entries whether or not a slot held a score.
	/// </summary>
	private IEnumerator LoadHighScoresOfflineCO(HighscoreResult result, HighscoreFilter _filter)
	{
		List<HighScore> _highscores = new List<HighScore>();
		for (int i = 0; i < maxScoresToShow; i++)
		{
			LoadHighscoreFromDisk(_filter.GetLeaderboardTag(), out HighScore h, i);
			_highscores.Add(h);
		}

		result.highscores = _highscores;
		yield return null;
	}

	public void LoadHighscoreFromDisk( string leaderboardTag, out HighScore hs, int i)
	{
		// Keys look like score_normal_0_200__hs_3 for slot 3. The trailing underscore here plus
		// the one in the format give the double underscore, and SaveHighscoreToDisk builds the
		// same key.
		string fileTag = "score_" + leaderboardTag + "_";
		hs = saveSystem.GetSerialized<HighScore>($"{fileTag}_hs_{i}");
	}

	IEnumerator PostHighScoreOnlineCO(HighScore newScore)
	{
		if (VERBOSE)
		{
			Debug.Log($"Posting new score online: {newScore}");
		}
		
		yield return onlineScoreKeeper.StartCoroutine( onlineScoreKeeper.PostScoreCO(newScore) );
		
		if (onlineScoreKeeper.GetLastWasError())
		{
			if (VERBOSE)
			{
				Debug.LogError($"PostHighScoreOnlineCO had an error");
			}
		}
		else
		{
			if (VERBOSE)
			{
				Debug.Log($"Online score: posted new score {newScore}");
			}
		}
	}

	IEnumerator PostHighScoreOfflineCO(HighScore newScore)
	{
		if (VERBOSE)
		{
			Debug.Log($"Posting new score offline: {newScore}");
		}
		HighscoreResult highscoreResult = new HighscoreResult();
		yield return LoadHighScoresOfflineCO(highscoreResult, newScore.GetFilter(HighscoreSource.Personal));
		  
		
		List<HighScore> fetchedHighScores = highscoreResult.highscores;

		int insertPoint = -1;
		bool isInsertPoint = false;

		// Finds the first slot that is empty or holds a score not above the new one, so a tie
		// places the new score above the older one. For example, with 900, 500, 300 and a new 500,
		// the new score goes in at index 1.
		for (int i = 0; i < maxScoresToShow; i++)
		{
			if (fetchedHighScores[i] == null || newScore.score >= fetchedHighScores[i].score)
			{
				insertPoint = i;
				isInsertPoint = true;
				break;
			}
		}

		if (isInsertPoint)
		{
			fetchedHighScores.Insert(insertPoint, newScore);
			if (VERBOSE)
			{
				Debug.Log($"Inserted offline highscore at index {insertPoint}: {newScore}");
			}
			// Dropping the last entry keeps the list at maxScoresToShow, so the example becomes
			// 900, 500, 500 and 300 falls off. When no slot qualifies, nothing is written.
			fetchedHighScores.RemoveAt(fetchedHighScores.Count - 1);
			yield return SaveHighScoresOffline(fetchedHighScores, newScore.GetLeaderboardTag());
		}

		yield return null;
	}

	/// <summary>
	/// Writes every slot, then waits for saveSystem.SaveCO.
	/// </summary>
	private IEnumerator SaveHighScoresOffline(List<HighScore> highscores, string leaderboardTag)
	{
		for (int i = 0; i < maxScoresToShow; i++)
		{
			SaveHighscoreToDisk(leaderboardTag, highscores[i], i );
		}

		yield return saveSystem.SaveCO();
	}

	public void SaveHighscoreToDisk(string leaderboardTag, HighScore hs, int i)
	{
		string fileTag = "score_" + leaderboardTag + "_";
		saveSystem.SetSerialized($"{fileTag}_hs_{i}", hs);
	}

	/// <summary>
	/// Stops any coroutine this component is running before starting the new view, so rapid tab
	/// clicks leave only the latest load active.
	/// </summary>
	public void ShowHighScores() {
		StopAllCoroutines();
		StartCoroutine(ShowHighscoresCO());
	}

	IEnumerator ShowHighscoresCO()
	{
		if (VERBOSE)
		{
			Debug.Log($"Showing highscores for {filter}");
		}

		screen.ClearHighscores();
	
		HighscoreResult result = new HighscoreResult();
		switch (filter.Source)
		{
			case HighscoreSource.Personal:
				yield return LoadHighScoresOfflineCO(result, filter );
				break;
			case HighscoreSource.BestOfAll:
			case HighscoreSource.BestOfFriends:
				yield return LoadHighScoresOnlineCO(result, filter, maxScoresToShow);
				break;
		}

		// Avatars are shown only for the online lists.
		bool showAvatarIcons = filter.Source != HighscoreSource.Personal;
		
		// The run's score is highlighted only when the view's tag matches the score's own
		// leaderboard tag.
		bool isCurrentLeaderboardFilter = false;
		if (currentlyAchievedScore != null)
		{
			isCurrentLeaderboardFilter = currentlyAchievedScore.GetLeaderboardTag().Equals(filter.GetLeaderboardTag());	
		}
		
		Game.I.loadingMessage.HideLoading();
		screen.ShowHighscores(result.highscores, isCurrentLeaderboardFilter ? currentlyAchievedScore : null	, showAvatarIcons);
		if (HighscoresScreen.VERBOSE_END_FLOW)
		{
			Debug.Log($"[End] OPEN HIGHSCORES MENU");
		}

		yield return screen.OpenMenuCO();
	}

	/// <summary>
	/// A non-negative slot switches to and loads that save slot first. The default of -1 reads from
	/// whichever slot is already loaded.
	/// </summary>
	public HighScore LoadGameProgress(int slot =-1)
	{
		if (slot >= 0)
		{
			saveSystem.ForceSlotAndLoad(slot);
		}
		Game.I.highScoreHandler.LoadHighscoreFromDisk("load",out var hs, 0);
		return hs;
	}

	/// <summary>
	/// Stores the current run's score under the load key in slot 0. This method does not call
	/// SaveCO afterwards.
	/// </summary>
	public void SaveGameProgress()
	{
		HighScore hs = RetrieveCurrentGameScore();
		SaveHighscoreToDisk("load", hs, 0 );
	}

}
