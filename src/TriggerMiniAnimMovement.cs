/*
 * Plays the AbstractMiniAnimation on the same GameObject for the creature and ends when its
 * TriggerCO finishes.
 */
using System.Collections;

public class TriggerMiniAnimMovement : MovementBehaviour
{
    protected override IEnumerator IN_PlayCO()
    {
        var miniAnim = GetComponent<AbstractMiniAnimation>();
        yield return miniAnim.TriggerCO(creature);
    }
}
