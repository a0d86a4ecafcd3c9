using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animation of an event, as a component on its logic's prefab: the logic tells it the
/// timing (appearance, each turn) and whether it is replaying after a load, then runs it on the
/// targets and reverts it when the event ends. EventAnimation&lt;T&gt; ties it to a target type.
/// </summary>
public abstract class EventAnimation : MonoBehaviour
{
    /// <summary>
    /// How many pips that are not targets join the animation (as onlookers), picked at random.
    /// </summary>
    [Header("Other pips")]
    public int nOtherPips;

    public EventTimingType CurrentTiming { get; set; }

    /// <summary>
    /// True while the animation is replayed to restore a loaded event, not played anew.
    /// </summary>
    public bool IsLoading { get; set; }

    public virtual IEnumerator AnimateAllGeneralCO(SSGAData data, bool _fastSharedAnimations = false, bool skipAnimations = false)
    {
        yield break;
    }

    public virtual IEnumerator RevertAnimation(SSGAData data)
    {
        yield break;
    }

    /// <summary>
    /// Alive adult pips that are not among the targets, nOtherPips of them at most.
    /// </summary>
    protected List<Pipo> GetOtherPips(List<GameWorldElement> targets)
    {
        List<Pipo> others = new List<Pipo>();
        if (nOtherPips <= 0)
            return others;

        List<Pipo> candidates = Game.I.pipsHandler.GetAllAliveAdultPips();
        candidates = candidates.FindAll(p => p != null && (targets == null || !targets.Contains(p)));
        while (others.Count < nOtherPips && candidates.Count > 0)
        {
            Pipo chosen = RandomUtilities.ChooseOne(candidates);
            candidates.Remove(chosen);
            others.Add(chosen);
        }
        return others;
    }
}

/// <summary>
/// An event animation for targets of type T. Played plainly (no sequence of mini animations), it
/// waits a moment and has its logic perform the effects of the current timing on the targets;
/// replayed after a load it does nothing, as the effects were performed before the save.
/// </summary>
public abstract class EventAnimation<T> : EventAnimation
{
    public float waitBeforeEffects = 0.2f;

    public override IEnumerator AnimateAllGeneralCO(SSGAData data, bool _fastSharedAnimations = false, bool skipAnimations = false)
    {
        if (IsLoading)
            yield break;

        if (!skipAnimations && !TConfig.I.SuperFastPassTurn_RemoveWaits && waitBeforeEffects > 0f)
            yield return new WaitForSeconds(waitBeforeEffects);

        EventLogic el = GetComponentInParent<EventLogic>();
        if (el != null)
            yield return el.InternalExecutionCO(EffectType.NONE);
    }
}
