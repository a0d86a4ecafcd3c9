/*
 * Visual element whose Alignable is true, so it follows the camera pitch when continuous alignment
 * is on; its placement, event-reaction and pulse hooks do nothing here.
 */
using UnityEngine;

public class GameWorldElement : GameVisualElement
{
    public override bool Alignable
    {
        get
        {
            return true;
        }
    }

    public virtual void PlaceHere(GameObject go, bool reparent)
    {
    }

    public virtual Transform TransformForFollow
    {
        get
        {
            return transform;
        }
    }

    public virtual void CheckEventReaction(EventDefinition eventDef)
    {
    }

    public virtual void Pulse(PulseType pulseType = PulseType.Neutral)
    {
    }
}
