/*
 * Idle behaviour with no animation that waits forever through In_WaitForeverCO; both talk and
 * other moves may interrupt it.
 */
using System.Collections;

public class PauseMovement : MovementBehaviour
{
    public override void LoadDefaults()
    {
        canInterruptTalk = true;
        canInterruptMove = true;
        animChoice = AnimChoice.NONE;
        speedChoice = PipSpeedChoice.Pause;
    }
    protected override IEnumerator IN_PlayCO()
    {
        yield return In_WaitForeverCO();
    }
}
