using UnityEngine;

/// <summary>
/// A condition an event needs to happen (pips, buildings, resources, a season, a past event...),
/// as a component on its logic's prefab. Its text, tooltip and sprite show it in the event's
/// description; a constraint with no text is not shown.
/// </summary>
public abstract class EventConstraint : MonoBehaviour
{
    /// <summary>
    /// Whether the condition holds now (continuousState: on a later turn of a continuous event);
    /// errorStr says why not.
    /// </summary>
    public abstract bool CheckValidity(bool continuousState, out string errorStr);

    public virtual Sprite Sprite
    {
        get { return null; }
    }

    public virtual string Text
    {
        get { return ""; }
    }

    public virtual string TooltipText
    {
        get { return ""; }
    }

    /// <summary>
    /// For tests: makes the condition hold (the subclasses add what it needs), then tells whether
    /// it does.
    /// </summary>
    public virtual bool TestAddConstraints()
    {
        return CheckValidity(false, out string errorStr);
    }
}
