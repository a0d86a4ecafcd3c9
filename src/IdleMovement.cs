using System.Collections;

/// <summary>
/// Stands still with the idle animation until the step's time runs out or it is interrupted.
/// </summary>
public class IdleMovement : MovementBehaviour
{
    public override void LoadDefaults()
    {
        canInterruptTalk = true;
        canInterruptMove = true;
        animChoice = AnimChoice.Idle;
        speedChoice = PipSpeedChoice.Pause;
    }

    protected override IEnumerator IN_PlayCO()
    {
        creature.SetAnimation(AnimChoice.Idle);
        yield return In_WaitForeverCO();
    }
}
