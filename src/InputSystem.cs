/// <summary>
/// How the player is playing. Bindings are kept for MouseAndKeyboard and Controller; Mouse is the
/// current system of a player on mouse and keyboard (StaticInput.CurrentInputSystem), and uses the
/// MouseAndKeyboard bindings. StaticInput.InputSystem names the same values.
/// </summary>
public enum InputSystem
{
    MouseAndKeyboard = 0,
    Controller = 1,
    Mouse = 2
}
