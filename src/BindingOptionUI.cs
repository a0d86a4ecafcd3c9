using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The key of a GameInput on one input system: shows it, and after a click takes the next key
/// pressed as the new one (Escape cancels). It reads the keys before the other scripts, and the key
/// it takes is its alone: the Escape that cancels does not also go back on the options screen.
/// </summary>
[DefaultExecutionOrder(-1)]
public class BindingOptionUI : OptionUI, IPointerClickHandler
{
    public InputSystem InputSystem;
    public GameInput AssignedGameInput;
    public TextUI keyUI;

    public Action<int> onValueChanged;

    public bool IsWaitingForKey { get; private set; }

    public SharedKey Key { get; private set; }

    private int listenFrame;

    public void SetValue(int key)
    {
        Key = key != 0 ? (SharedKey)key : StaticInput.GetBinding(AssignedGameInput, InputSystem);
        ShowKey();
    }

    private void ShowKey()
    {
        if (keyUI != null)
        {
            keyUI.Text = IsWaitingForKey ? "..." : ((KeyCode)Key).ToString();
        }
    }

    public override void Activate()
    {
        if (!CanInteract())
        {
            return;
        }
        IsWaitingForKey = true;
        listenFrame = Time.frameCount;
        ShowKey();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Activate();
    }

    public override void Update()
    {
        base.Update();
        if (!IsWaitingForKey || Time.frameCount == listenFrame)
        {
            return;
        }
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (key == KeyCode.None || !Input.GetKeyDown(key) || !IsKeyOfSystem(key))
            {
                continue;
            }
            IsWaitingForKey = false;
            Input.ResetInputAxes();
            if (key != KeyCode.Escape)
            {
                Key = (SharedKey)key;
                onValueChanged?.Invoke((int)key);
            }
            ShowKey();
            return;
        }
    }

    /// <summary>
    /// A controller takes joystick buttons; the keyboard takes the rest.
    /// </summary>
    private bool IsKeyOfSystem(KeyCode key)
    {
        bool joystick = key >= KeyCode.JoystickButton0;
        return InputSystem == InputSystem.Controller ? joystick || key == KeyCode.Escape : !joystick;
    }
}
