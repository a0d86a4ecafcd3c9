using UnityEngine;

/// <summary>
/// One option of a choice event: a child object of the event logic holding the option's effects
/// (and animations). Its object name is its path, saved with the prediction once chosen.
/// </summary>
public class EventChoice : MonoBehaviour
{
    public EventOutcome outcome = EventOutcome.Negative;
    [SerializeField] private EventDuration duration = EventDuration.Instant;
    /// <summary>
    /// A mystery option does not tell its effects before it is chosen.
    /// </summary>
    public bool Mystery;

    public string Path => name;

    public EventDuration Duration => duration;
}
