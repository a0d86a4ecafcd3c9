/*
 * Drives the new-game screen. When opened, it fills the titles, the difficulty tabs and the
 * current elder's description and mastery. Its Back and Play buttons hand control to the camera
 * intro and start-game controllers. A single static instance is set in Awake. someActionPerformed
 * lets only one Back or Play through until OpenMenu resets it or a challenge confirmation is
 * declined, and both buttons do nothing unless the camera intro is at its NEWGAME phase.
 */
using System;
using Cat.Localization;
using UnityEngine;
using UnityEngine.UI;


public class NewGameMenu : MessagePanel
{
	private static NewGameMenu _instance;
	public static NewGameMenu I => _instance;

	public bool someActionPerformed;

	public ActionButton BtnBack;
	public ActionButton BtnPlay;

	public ValuedIconUI difficultyTitleUI;
	public ValuedIconUI nameInputTitleUI;
	public ValuedIconUI elderTitleUI;
	
	public AnimatedTextUI textDescriptionUI;
	public TextUI textNameUI;
	public Transform customInfoPivotTr;
	public DifficultyChoiceUI[] DifficultyChoiceUIs;
	public MasteryLevelUI MasteryLevelUI;
	public DifficultyTabs DifficultyTabs;
	public DifficultyChoiceUI BelowMasteryDifficultyChoiceUI;

	public UIElderSelectionItem elderSelectionItem;
	public override void Awake()
	{
		_instance = this;
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		MasteryLevelUI.Initialise();
        // Actions are reassigned on every enable, replacing whatever the buttons held.
        BtnBack.action = Back;
		BtnPlay.action = Play;
		
		MasteryLevelUI.Refresh(-1);
    }

	public override void OpenMenu(bool skipAnimation = false)
	{
		base.OpenMenu(skipAnimation);
		// Reset after the base open, so each fresh visit accepts one Back or Play again.
		someActionPerformed = false;

		nameInputTitleUI.AssignTitle("rename", "newgame_name");

		difficultyTitleUI.AssignTitle("difficulty", "newgame_difficulties");
		elderTitleUI.AssignTitle(Game.I.spritesHandler.GetGameDefinitionSprite(GameDefinitionType.ElderDefinition), "newgame_elder");
		GetComponentInChildren<DifficultyTabs>().RefreshText(Game.I.difficultyHandler.GetCurrentDifficultyChoice());
		RefreshSelectedElder();
	}

	public void RefreshSelectedElder()
	{
		var def = Game.I.elderDefinitionHandler.GetCurrentElderDefinition();
		elderSelectionItem.SetElderDef(def);
		if (def.IsDefaultElder)
        {
			def.SetEncountered();
        }
		
		Game.I.customAreaPanel.AssignTo(customInfoPivotTr, false, def);
		textDescriptionUI.AnimateText(LocalizationEngine.GetText("newgame_" + def.elderName), TextBoxType.InGameCharacter);
		textNameUI.Text = def.GetPrettyName(true);

		// Mastery stays 0 when the elder has no saved extra data.
		var reachedMasteryLevel = 0;
		if (Game.I.elderDefinitionHandler.additionalElderDefData.TryGetValue(def.ID, out var data))
		{
            reachedMasteryLevel = data.reachedMasteryLevel;
		}

		Debug.Log($"Mastery for {def.name} is {reachedMasteryLevel}");

		// VERYHARD needs at least one mastery level for this elder. Otherwise the choice drops to
		// HARDER and the matching tab is selected so the tabs agree.
		if(Game.I.difficultyHandler.GetCurrentDifficultyChoice() == DifficultyChoice.VERYHARD && reachedMasteryLevel == 0)
        {
			Game.I.difficultyHandler.SetDifficultyChoice(DifficultyChoice.HARDER);
			DifficultyTabs.GetComponent<TabButtonsGroup>().HandleTabSelected(BelowMasteryDifficultyChoiceUI, true);
        }
		
        MasteryLevelUI.Refresh(reachedMasteryLevel);

		// Each difficulty choice re-evaluates its enabled state after the difficulty may have
		// changed above.
		foreach (var item in DifficultyChoiceUIs)
			item.RefreshEnabling();
    }

    private void Back()
    {
        if (!Game.I.cameraIntroController.IsAtPhase(CameraIntroController.IntroPhase.NEWGAME))
            return;
        if (someActionPerformed)
			return;

		someActionPerformed = true;
		
		Game.I.cameraIntroController.MoveTo_CurrentGameSlot(false, false);
	}

	private void Play()
    {
        if (!Game.I.cameraIntroController.IsAtPhase(CameraIntroController.IntroPhase.NEWGAME))
            return;
        if (someActionPerformed)
			return;

		someActionPerformed = true;
		
		// The comparisons rely on enum order: TUTORIAL starts the tutorial, HARDER and above ask
		// for confirmation, and anything else starts straight away.
		if (Game.I.playerGameDetails.difficulty == DifficultyChoice.TUTORIAL)
		{
			Game.I.startGameController.NewGame_Tutorial();
		}
		else if (Game.I.playerGameDetails.difficulty >= DifficultyChoice.HARDER)
		{
			var str = LocalizationEngine.GetText("difficulty_" + Game.I.playerGameDetails.difficulty.ToString().ToLower());
			// The name is looked up as "difficulty_" plus the lowercased enum name, so HARDER
			// reads "difficulty_harder", and is then coloured with AddedPink_Hex.
			str = str.HTMLColor(ColorHelper.AddedPink_Hex);

			var msg = "msg_challenge";
			if(Game.I.playerGameDetails.difficulty > DifficultyChoice.HARDER)
            {
				msg = "msg_challenge_hard";
            }

			// Confirming starts the game; declining clears someActionPerformed so the player can
			// press again.
			Game.I.confirmationMessage.PoseQuestion(LocalizationEngine.GetText(msg, str),
                () => Game.I.startGameController.NewGame_FromName_ToLevel(),
                () => someActionPerformed = false,
                false,
                title: LocalizationEngine.GetText("msg_challenge_title") );
        }
		else
        {
			Game.I.startGameController.NewGame_FromName_ToLevel();
        }
		
			
	}


}
