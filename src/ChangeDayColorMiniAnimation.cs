using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints the world for the event (the side mists take the colour). The sequence restores the
/// colours at its end, unless this step keeps them until the event is reverted or forever.
/// </summary>
public class ChangeDayColorMiniAnimation : AbstractMiniAnimation
{
    public Color color = Color.white;
    public float period = 0.5f;
    public bool forever;
    public bool keepUntilRevert;

    public override bool NeedsLoad
    {
        get { return forever || keepUntilRevert; }
    }

    protected override IEnumerator AnimateAllCO(List<Creature> creatures, List<GameWorldElement> targets, SSGAData data)
    {
        if (Game.I.SideMistsController != null)
        {
            Game.I.SideMistsController.SetSpriteColors(color);
        }
        if (!skipAnimations && period > 0)
        {
            yield return new WaitForSeconds(period);
        }
    }
}
