using System.Collections;
using UnityEngine;

/// <summary>
/// A group of mini animations (its children) that a sequence plays together at one timing of the
/// event (appearance, continuous, synced...), one after the other in hierarchy order.
/// </summary>
public class MiniAnimGroup : MonoBehaviour
{
    public EventTimingType Timing = EventTimingType.Synced;

    public IEnumerator AnimateCO(SSGAData data, bool isLoading, StartSequenceGeneralAnimation ssga, bool skipAnimations)
    {
        AbstractMiniAnimation[] minis = GetComponentsInChildren<AbstractMiniAnimation>();
        for (int i = 0; i < minis.Length; i++)
        {
            AbstractMiniAnimation mini = minis[i];
            if (isLoading && !mini.NeedsLoad)
            {
                continue;
            }
            mini.ssga = ssga;
            mini.skipAnimations = skipAnimations;
            yield return mini.TriggerCO(data);
        }
    }
}
