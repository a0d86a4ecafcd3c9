/*
 * Keeps a creature working on the spot: it leaves any building, may speak a short random line,
 * then waits with no end.
 */
using System.Collections;

public class WorkInPlaceMovement : MovementBehaviour {
    public override void LoadDefaults() {
        canInterruptTalk = true;
        canInterruptMove = false;
        animChoice = AnimChoice.Work;
        speedChoice = PipSpeedChoice.Pause;
    }

    protected override IEnumerator IN_PlayCO() {
        creature.ExitBuilding();

        creature.TestSpeakShortRandom();        
        yield return In_WaitForeverCO();
    }
}
