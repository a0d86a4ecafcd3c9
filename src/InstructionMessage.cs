/*
 * A panel holding one instruction hint. Its shown and warned state lives in
 * Game.I.instructionsHandler under the panel's UUID, while triggered is local and reset in Awake.
 * ShouldBeShown combines these flags with the inspector switches, ShowInstruction picks an entry
 * animation, and AdvanceInstruction moves the tutorial flow on.
 */
using System;
using UnityEngine;

public class InstructionMessage : MessagePanel
{
    public static bool SHOW_PAGE_NUMBER = false;

    [Header("Auto-Triggers")]
    public int AutoAtTurn = -1;
    public bool disabledDuringTutorial = false;
    public bool forceAppearanceWithoutInteraction = false;
    public bool disabled = false;
    public bool appearsAsGameHint = true;
    public bool triggersTutorial = false;
    public TutorialInstance tutorialInstance = null;

    [Header("References")]
    public int number;
    public int UUID;
    public bool triggered;

    #region Utils

    public bool UnlockedAtStart { get { return AutoAtTurn == 0; } }

    public string GetPrettyName()
    {
        // The localization key is built from the part of the object name after the first hyphen.
        return Cat.Localization.LocalizationEngine.GetText($"hint_title_{GetInstructionName()}");
    }

    public void SetNumber(int number, int max)
    {
        this.number = number;
    }

    public bool WasAlreadyWarned()
    {
        // Instructions unlocked at start count as warned without asking the handler.
        if (UnlockedAtStart) { return true; }

        return Game.I.instructionsHandler.GetInstructionWarned(UUID);
    }

    public void SetWarned(bool choice)
    {
        Game.I.instructionsHandler.SetInstructionWarned(UUID, choice);
    }

    public bool WasAlreadyShown()
    {
        return Game.I.instructionsHandler.GetInstructionShown(UUID);
    }

    public void SetShown(bool choice)
    {
        Game.I.instructionsHandler.SetInstructionShown(UUID, choice);
    }

    public override void Awake()
    {
        triggered = false;
        base.Awake();
    }

    /// <summary>
    /// A message shows only if it is enabled, not yet shown, allowed in the tutorial scene when
    /// there, triggered, and marked as a game hint.
    /// </summary>
    public bool ShouldBeShown()
    {
        if (disabled) { return false; }
        if (WasAlreadyShown()) { return false; }
        if (Config.IN_TUTORIAL_SCENE && disabledDuringTutorial) { return false; }
        if (!triggered) { return false; }
        return appearsAsGameHint;
    }

    public void AdvanceInstruction()
    {
        // In any tutorial, a message that triggers a tutorial closes the current flow step and
        // force-shows its tutorialInstance, which must then be assigned; otherwise the flow
        // advances.
        if (triggersTutorial && Config.IN_TUTORIAL_ANY)
        {
            Game.I.instructionsHandler.TutorialFlowCloseCurrent(1);
            tutorialInstance.ForceShow();
        }
        else
        {
            Game.I.instructionsHandler.TutorialFlowAdvanceToNext();
        }
    }

    /// <summary>
    /// fromLeft wins over fromRight, which wins over noAnims; pauseTime is used only by the default
    /// drop-in from the top.
    /// </summary>
    public void ShowInstruction(float pauseTime, bool noAnims = false, bool fromLeft = false, bool fromRight = false)
    {
        if (fromLeft)
        {
            MoveInFromLeft();
        }
        else if (fromRight)
        {
            MoveInFromRight();
        }
        else if (noAnims)
        {
            Show();
            PlaceInTheMiddle();
        }
        else
        {
            MoveInTheMiddleLaterFromTop(pauseTime);
        }
    }

    /// <summary>
    /// Expects a name such as "A-B-C" and returns "B"; a name without a hyphen throws
    /// IndexOutOfRangeException.
    /// </summary>
    public string GetInstructionName()
    {
        return this.name.Split('-')[1];
    }
    #endregion
}
