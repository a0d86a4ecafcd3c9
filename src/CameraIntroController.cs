using System.Collections;
using UnityEngine;

/// <summary>
/// The camera of the front end. The menus sit in the sky above the village, one height per
/// phase (title, save slots, current slot, new game, credits); LEVEL is the village itself, where
/// the game is played. Moving to a phase moves the camera there, closes the menu of the phase
/// left and opens the one of the phase reached. At the title, any key but the arrows and accept
/// (the title's buttons) goes on to the save slots.
/// </summary>
public class CameraIntroController : MonoBehaviour
{
    public enum IntroPhase
    {
        TITLE,
        SAVE_SLOTS,
        CURRENT_GAME_SLOT,
        NEWGAME,
        CREDITS,
        LEVEL
    }

    [Header("Camera heights above the village")]
    public float titleHeight = 60f;
    public float saveSlotsHeight = 48f;
    public float currentGameSlotHeight = 36f;
    public float newGameHeight = 24f;
    public float creditsHeight = 72f;
    public float moveDuration = 1f;

    [Tooltip("Shown while at the title")]
    public GameObject titleScreen;

    private IntroPhase phase = IntroPhase.TITLE;
    private Coroutine moveCo;

    public bool IsInGamePhase
    {
        get { return phase == IntroPhase.LEVEL; }
    }

    public bool IsAtPhase(IntroPhase introPhase)
    {
        return phase == introPhase;
    }

    public void MoveToTitle(bool instant, bool skipMenu)
    {
        MoveToPhase(IntroPhase.TITLE, instant, skipMenu);
    }

    /// <summary>
    /// With one profile only, the slots screen is passed through to the current slot.
    /// </summary>
    public void MoveTo_SaveSlots()
    {
        if (!GConfig.I.enableMultipleProfiles)
        {
            // Going back from the current slot leads to the title instead.
            if (phase == IntroPhase.CURRENT_GAME_SLOT)
            {
                MoveToTitle(false, false);
            }
            else
            {
                MoveTo_CurrentGameSlot(false, false);
            }
            return;
        }
        MoveToPhase(IntroPhase.SAVE_SLOTS, false);
    }

    public void MoveTo_CurrentGameSlot(bool instant, bool skipMenu)
    {
        MoveToPhase(IntroPhase.CURRENT_GAME_SLOT, instant, skipMenu);
    }

    public void MoveToNewGame()
    {
        MoveToPhase(IntroPhase.NEWGAME, false);
    }

    public void MoveToCredits()
    {
        MoveToPhase(IntroPhase.CREDITS, false);
    }

    public void MoveToLevel(bool instant)
    {
        MoveToPhase(IntroPhase.LEVEL, instant);
    }

    public void MoveToPhase(IntroPhase introPhase, bool instant, bool skipMenu = false)
    {
        MessagePanel leaving = MenuOf(phase);
        if (leaving != null && introPhase != phase)
        {
            leaving.CloseMessage();
        }

        phase = introPhase;
        if (titleScreen != null)
        {
            titleScreen.SetActive(introPhase == IntroPhase.TITLE);
        }
        if (introPhase == IntroPhase.TITLE)
        {
            // The arrows and accept move over the title's buttons and pick one.
            StaticInput.ForceInGameStartFocusOn(titleScreen.GetComponent<InputFocusGroupNonGeneric>());
        }
        if (moveCo != null)
        {
            StopCoroutine(moveCo);
        }
        moveCo = StartCoroutine(MoveCameraCO(HeightOf(introPhase), instant ? 0f : moveDuration));

        MessagePanel reached = MenuOf(introPhase);
        if (reached != null && !skipMenu)
        {
            reached.OpenMenu(instant);
        }
        else if (reached == null && !skipMenu)
        {
            PlayWithoutMenu(introPhase);
        }
    }

    /// <summary>
    /// Without the slot or new game menu, their "play" is taken at once: the saved story
    /// continues, else a new one starts.
    /// </summary>
    private void PlayWithoutMenu(IntroPhase introPhase)
    {
        if (introPhase == IntroPhase.CURRENT_GAME_SLOT)
        {
            if (Game.I.SaveGameData.HasGameToLoad())
            {
                Game.I.startGameController.LoadGame_FromIntro();
            }
            else
            {
                MoveToNewGame();
            }
        }
        else if (introPhase == IntroPhase.NEWGAME)
        {
            Game.I.startGameController.NewGame_FromName_ToLevel();
        }
    }

    private void Update()
    {
        // Keys pressed in the options screen or the news stay there, as do the arrows and accept of the title's
        // buttons.
        if (phase == IntroPhase.TITLE && Game.Ready && Game.I.gamePhase == Game.GamePhase.MAIN_MENU && Input.anyKeyDown
            && !Game.I.optionsMessage.IsOpen && !NewsMessage.I.IsShown() && !StaticInput.InputDown(GameInput.accept, false)
            && !StaticInput.InputDown(GameInput.moveUp, false) && !StaticInput.InputDown(GameInput.moveDown, false)
            && !StaticInput.InputDown(GameInput.moveLeft, false) && !StaticInput.InputDown(GameInput.moveRight, false))
        {
            MoveTo_SaveSlots();
        }
    }

    private static MessagePanel MenuOf(IntroPhase introPhase)
    {
        switch (introPhase)
        {
            case IntroPhase.CURRENT_GAME_SLOT:
                return CurrentSlotMenu.I;
            case IntroPhase.NEWGAME:
                return NewGameMenu.I;
            case IntroPhase.CREDITS:
                return CreditsMenu.I;
            default:
                return null;
        }
    }

    private float HeightOf(IntroPhase introPhase)
    {
        switch (introPhase)
        {
            case IntroPhase.TITLE: return titleHeight;
            case IntroPhase.SAVE_SLOTS: return saveSlotsHeight;
            case IntroPhase.CURRENT_GAME_SLOT: return currentGameSlotHeight;
            case IntroPhase.NEWGAME: return newGameHeight;
            case IntroPhase.CREDITS: return creditsHeight;
            default: return 0f;
        }
    }

    /// <summary>
    /// Eases the camera's height, in game time.
    /// </summary>
    private IEnumerator MoveCameraCO(float height, float duration)
    {
        Transform cameraTr = Game.I.MainCamera.transform;
        Vector3 from = cameraTr.localPosition;
        Vector3 to = new Vector3(from.x, height, from.z);
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            cameraTr.localPosition = Vector3.Lerp(from, to, Mathf.SmoothStep(0f, 1f, t / duration));
            yield return null;
        }
        cameraTr.localPosition = to;
        moveCo = null;
    }
}
