using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Small animations between creatures.
/// </summary>
public static class AnimUtils
{
    public const float HIT_DURATION = 0.3f;

    /// <summary>
    /// The hitter faces the target and strikes; onHit runs at the blow, then the hitter recovers.
    /// </summary>
    public static IEnumerator Hit(Creature hitter, Creature target, Action onHit)
    {
        if (hitter != null && target != null)
        {
            hitter.LookTowards(target.transform.position);
            hitter.SetAnimation(AnimChoice.Work, false);
        }
        yield return new WaitForSeconds(HIT_DURATION);
        if (onHit != null)
        {
            onHit();
        }
        yield return new WaitForSeconds(HIT_DURATION);
        if (hitter != null)
        {
            hitter.SetAnimation(AnimChoice.Idle);
        }
    }
}
