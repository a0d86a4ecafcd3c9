/*
 * Displays one game-log entry: SetMessage stores the UIMessage and picks its icon with blank text,
 * and AnimateMessage later types the text and squashes the icon. Clicking replays it and pulses
 * the target element, and the side action opens the target's definition in the eventopedia.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLogInstanceGUI : InteractableUIElement
{

	public AnimatedTextUI textUI;
	public ValuedIconUI iconUI;
	public Image backPanelImage;

    UIMessage uiMessage;
    public int nPulses = 1;
    public bool pulseOneSided = false;
    public float pulsePeriod = 0;
    public PulseColor pulseColor = PulseColor.Yellow;

    public void ShowEmpty()
    {
        textUI.Text = "";
    }

    public void AnimateMessage()
    {
        textUI.enabled = true;
        textUI.AnimateText(uiMessage.message.text, ColorHelper.Black, TextBoxType.InGameCharacter);
        
        SquashIt(iconUI.iconUI);
    }

    public void SetMessage(UIMessage uiMessage)
    {
        this.uiMessage = uiMessage;

        textUI.Text = "";

        // The first target definition supplies the icon when there is one; otherwise the message's
        // own Icon is used.
        if (uiMessage.message.targetDefs.HasElements()) {
            iconUI.Assign(uiMessage.message.targetDefs[0], default, default, default, false, true, InfoType.Name, 0, false);
        }else {
            iconUI.Assign(uiMessage.message.Icon);
        }
    }


    #region Activation
    public override void Activate()
    {
        // Ignored during any pass-turn time.
        if (Game.I.IsAnyPassTurnTime()) return;

        AnimateMessage();

        if (uiMessage.message.targetGe == null) return;

        uiMessage.message.targetGe.PulseFocus();
    }

    public override void ActivateSide()
    {
        if (uiMessage.message.targetGe == null) return;

        // Show in eventopedia
        Game.I.eventopedia.MakeAppearAndShowInfoFor(uiMessage.message.targetGe.Definition, true, false);

        base.ActivateSide();
    }
    #endregion Activation


    private void OnDisable()
    {
        // Text stays disabled while the object is off; AnimateMessage re-enables it.
        textUI.enabled = false;
    }
}
