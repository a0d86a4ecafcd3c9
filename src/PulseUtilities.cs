using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pulses of game elements.
/// </summary>
public static class PulseUtilities
{
    /// <summary>
    /// Each call pulses the next element of the list (going round) and brings the camera to it;
    /// index keeps the place between calls.
    /// </summary>
    public static void PulseCycling<T>(List<T> elements, ref int index, PulseType pulseType) where T : class
    {
        if (elements == null || elements.Count == 0)
        {
            return;
        }
        if (index < 0 || index >= elements.Count)
        {
            index = 0;
        }
        T element = elements[index];
        index = (index + 1) % elements.Count;

        if (element is GameWorldElement worldElement)
        {
            worldElement.Pulse(pulseType);
        }
        else if (element is IGameplayElement gameplayElement)
        {
            gameplayElement.PulseFocus();
        }

        if (element is Component component && Game.I != null && Game.I.cameraZoomer != null)
        {
            Game.I.cameraZoomer.ZoomTo(component.transform.position);
        }
    }
}
