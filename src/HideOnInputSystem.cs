/*
 * Registers with StaticInput on Awake. On each change of input system, it hides its object when
 * the current system is listed in HiddenOn and shows it otherwise.
 */
using System.Linq;
using UnityEngine;

public class HideOnInputSystem : MonoBehaviour, IControllerUI
{
    public InputSystem[] HiddenOn;

    public void Awake()
    {
        StaticInput.RegisterUI(this);
    }

    public void OnChangeInputSystem()
    {
        gameObject.SetActiveFast(HiddenOn == null || !HiddenOn.Contains(StaticInput.CurrentInputSystem));
    }
}
