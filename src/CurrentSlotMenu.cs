/*
 * Panel for the chosen save slot: it shows profile statistics and the slot's progress, and offers
 * play, back, delete and tutorial reset. The someActionPerformed flag blocks a second action while
 * one is running. It is cleared on open, when a flow ends or is cancelled, and when loading fails.
 * Delete flows subscribe to the high-score screen's close event, which counts as a deletion and
 * leads into Play.
 */
using Cat;
using Cat.Localization;
using UnityEngine;

public class CurrentSlotMenu : MessagePanel
{
	private static CurrentSlotMenu _instance;
	public static CurrentSlotMenu I => _instance;
	
	public ActionButton BtnPlay;
	public ActionButton BtnBack;

	public ActionButton BtnDelete;
	public ActionButton BtnResetTutorial;
	
	public ValuedIconUI UIUnlocks;
	public UIGameProgress CurrentProgress;
	
	public ValuedIconUI UIPlayTime;
	public ValuedIconUI UIWonStories;
	public ValuedIconUI UIMemories;
	
	public GameObject DemoCompletedGO;
	public ActionButton BtnSpecialMode;

	public override void Awake()
	{
		_instance = this;
		base.Awake();
		
		BtnPlay.action = Play;
		
		BtnBack.action = Back;
		
		// dynamic
		BtnDelete.action = () =>
		{
			if (someActionPerformed)
			{
				return;
			}

			someActionPerformed = true;

			// Closing the high-score screen ends the flow as a deletion; the cancel callback ends
			// it without one.
			Game.I.highScoreHandler.screen.onClose += OnEndDeleteFlow;
			// if picked, it will delete; otherwise nothing happens
			Game.I.startGameController.OnClickDeleteGame(null, () => OnEndDeleteFlow(false));
		};
		
		// dynamic
		BtnResetTutorial.action = () =>
		{
			if (someActionPerformed)
			{
				return;
			}

			someActionPerformed = true;

			// Declining the question only releases the flag.
			Game.I.confirmationMessage.PoseQuestion(LocalizationEngine.GetText("question_reset_tutorial"), CommitResetTutorial, () =>
			{
				someActionPerformed = false;
			});
		};
	}

	private void CommitResetTutorial()
	{
		Game.I.PlayerProfileData.ClearTutorial();

		if (Game.I.SaveGameData.HasGameToLoad())
		{
			Game.I.highScoreHandler.screen.onClose += OnEndDeleteFlow;
			// if picked, it will delete; otherwise nothing happens
			Game.I.startGameController.OnClickDeleteGame(null, () => OnEndDeleteFlow(false), false);
		}

		// The flag is released whether or not a delete flow started; OnEndDeleteFlow releases it
		// again when that flow ends.
		someActionPerformed = false;
	}

	private void OnEndDeleteFlow()
	{
		OnEndDeleteFlow(true);
	}
	
	private void OnEndDeleteFlow(bool hasDeleted)
	{
		// Cleared before Play, which would otherwise return early because the flag is set.
		someActionPerformed = false;
		// Unsubscribing keeps later closes of the high-score screen from re-entering this flow.
		Game.I.highScoreHandler.screen.onClose -= OnEndDeleteFlow;
		
		Refresh();

		if (hasDeleted)
		{
			Play();
		}
	}

	public override void OpenMenu(bool skipAnimation = false)
	{
		base.OpenMenu(skipAnimation);

		someActionPerformed = false;
		
		Refresh();
	}
	
	private void Refresh()
	{
		Game.I.unlocksHandler.AssignEncounteredPercentage(UIUnlocks);
		UIPlayTime.SetText(StringUtilities.ToPlayTimeText(Game.I.PlayerProfileData.CurrentProfilePlayTime));
		UIWonStories.SetNumber(Game.I.PlayerProfileData.saveData.nWonStories);
		Game.I.unlocksHandler.AssignMemoriesPercentage(UIMemories);

		DemoCompletedGO.SetActive(false);

		if (Game.I.SaveGameData.HasGameToLoad())
		{
			BtnDelete.SetActive(true);
			
			// could not find out why current progress was empty when loading by deserializing...
			HighScore currentProgress = Game.I.highScoreHandler.LoadGameProgress();

			CurrentProgress.SetProgress(currentProgress);
			// Shown only when demo mode is enabled and the saved day has reached the target; for
			// example, a target of 10 and day 12 show it.
			DemoCompletedGO.SetActive(GConfig.I.demoEnabled && currentProgress.day >= GConfig.I.targetEndDemoDays);
		}
		else
		{
			CurrentProgress.SetEmptyProgress();
			BtnDelete.SetActive(false); 
		}
	}

	// back
	private void Back()
	{
		if (!IsOpen)
		{
			return;
		}

		if (someActionPerformed)
		{
			return;
		}

		someActionPerformed = true;
		
		Game.I.cameraIntroController.MoveTo_SaveSlots();
	}
	
	private void Play()
	{
		if (someActionPerformed)
		{
			return;
		}

		someActionPerformed = true;

		// not likely to happen, but a player could have it open and accidentally delete a game in the mean time
		if (Game.I.PlayerProfileData.HasGameToLoad())
		{
			try
			{
				Game.I.startGameController.LoadGame_FromIntro();
			} catch (System.Exception e)
			{
				Cat.Debug.LogError("Found exception while loading: " + e.StackTrace);
				Game.I.bugReportHandler.SendErrorReport("Loading game state.", true);
				// Released so the player can try again; the exception still propagates.
				someActionPerformed = false;
				throw;
			}
		}
		else
		{
			// With no game to load, for instance after a deletion, this goes to new-game setup.
			Game.I.cameraIntroController.MoveToNewGame();
		}
	}

	public bool someActionPerformed;
}
