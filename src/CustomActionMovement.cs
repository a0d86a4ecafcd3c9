using System;
using System.Collections;

/// <summary>
/// A step that runs a given action (for example, starting to drag another creature) and ends.
/// </summary>
public class CustomActionMovement : MovementBehaviour
{
    public Action customAction;

    public override void LoadDefaults()
    {
        canInterruptTalk = false;
        canInterruptMove = false;
        animChoice = AnimChoice.NONE;
        speedChoice = PipSpeedChoice.Pause;
    }

    protected override IEnumerator IN_PlayCO()
    {
        if (customAction != null)
        {
            customAction();
        }
        yield break;
    }
}
