/*
 * Plays the animator clip named after the season's enum value.
 */
using UnityEngine;

public class SeasonProp : MonoBehaviour
{
    public SpriteSwapAnimator ssAnimator;

    public void SetAnimationFor(Season season)
    {
        ssAnimator.Play(season.ToString());
    }
}
