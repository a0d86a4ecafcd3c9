using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves the side mists (forward over the village, back, hidden). The sequence resets them at its
/// end, unless this step keeps them until the event is reverted or forever.
/// </summary>
public class SideMistsMiniAnimation : AbstractMiniAnimation
{
    public SideMistsPosition position = SideMistsPosition.Forward;
    public bool keepForever;
    public bool keepUntilRevert;

    public override bool NeedsLoad
    {
        get { return keepForever || keepUntilRevert; }
    }

    protected override IEnumerator AnimateAllCO(List<Creature> creatures, List<GameWorldElement> targets, SSGAData data)
    {
        SideMistsController mists = Game.I.SideMistsController;
        if (mists == null)
        {
            yield break;
        }
        switch (position)
        {
            case SideMistsPosition.Forward:
                mists.MoveForward();
                break;
            case SideMistsPosition.Back:
                mists.MoveBack();
                break;
            case SideMistsPosition.Hidden:
                mists.MoveHidden();
                break;
        }
        if (!skipAnimations)
        {
            yield return new WaitForSeconds(mists.movementPeriod);
        }
    }
}
