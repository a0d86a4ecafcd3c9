/*
 * Stores one SharedKey for mouse-and-keyboard and one for controller, and SetKey and GetKey pick
 * the slot by the InputSystem value.
 */
using System;

public class KeyBinding
{
    /// <summary>
    /// Until SetKey fills a slot, GetKey returns that field's default value.
    /// </summary>
    SharedKey KeyboardKey;
    SharedKey ControllerKey;

    public void SetKey(InputSystem inputSystem, SharedKey key)
    {
        switch (inputSystem)
        {
            case InputSystem.MouseAndKeyboard:
                KeyboardKey = key;
                break;
            case InputSystem.Controller:
                ControllerKey = key;
                break;
            // Any other InputSystem value, such as an undefined cast integer, throws instead of
            // being ignored.
            default:
                throw new ArgumentOutOfRangeException(nameof(inputSystem), inputSystem, null);
        }
    }

    public SharedKey GetKey(InputSystem inputSystem)
    {
        switch (inputSystem)
        {
            case InputSystem.MouseAndKeyboard:
                return KeyboardKey;
            case InputSystem.Controller:
                return ControllerKey;
            default:
                throw new ArgumentOutOfRangeException(nameof(inputSystem), inputSystem, null);
        }
    }
}
