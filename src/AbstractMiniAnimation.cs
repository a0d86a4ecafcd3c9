using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of an event's animation (a component under a StartSequenceGeneralAnimation): moving
/// the involved creatures, flashing the screen, running the event's effects... The sequence runs
/// its steps one after the other through TriggerCO, which hands the step its creatures and
/// targets (AnimateAllCO).
/// </summary>
public abstract class AbstractMiniAnimation : MonoBehaviour
{
    /// <summary>
    /// The sequence the step belongs to (set by the sequence before it runs).
    /// </summary>
    [HideInInspector]
    public StartSequenceGeneralAnimation ssga;

    /// <summary>
    /// The animations are skipped: the step does what it must as fast as it can.
    /// </summary>
    [HideInInspector]
    public bool skipAnimations;

    /// <summary>
    /// The step runs the event's effects (a sequence without such a step runs them on its own).
    /// </summary>
    public virtual bool IsExecution
    {
        get { return false; }
    }

    /// <summary>
    /// The step is played again when a saved game is loaded (it sets up state that is not saved).
    /// </summary>
    public virtual bool NeedsLoad
    {
        get { return false; }
    }

    protected abstract IEnumerator AnimateAllCO(List<Creature> creatures, List<GameWorldElement> targets, SSGAData data);

    /// <summary>
    /// Runs the step on the sequence's selected creatures and current targets.
    /// </summary>
    public IEnumerator TriggerCO(SSGAData data)
    {
        if (data == null)
        {
            data = new SSGAData();
        }
        List<Creature> creatures = data.selectedCreatures ?? new List<Creature>();
        creatures.RemoveAll(c => c == null);
        List<GameWorldElement> targets = data.currentTargets ?? new List<GameWorldElement>();
        yield return AnimateAllCO(creatures, targets, data);
    }

    /// <summary>
    /// Runs the step on one creature (a movement step that triggers it).
    /// </summary>
    public IEnumerator TriggerCO(Creature creature)
    {
        SSGAData data = ssga != null && ssga.LatestData != null ? ssga.LatestData : new SSGAData();
        List<Creature> creatures = new List<Creature>();
        if (creature != null)
        {
            creatures.Add(creature);
        }
        List<GameWorldElement> targets = data.currentTargets ?? new List<GameWorldElement>();
        yield return AnimateAllCO(creatures, targets, data);
    }
}
