using UnityEngine;

/// <summary>
/// A key of a binding, keyboard or controller alike. Its value is the KeyCode's, so any stored int
/// (OConfig.KeyBindings_*) casts to a SharedKey and from there to the KeyCode that Input reads.
/// </summary>
public enum SharedKey
{
    None = (int)KeyCode.None,
    Tab = (int)KeyCode.Tab,
    Return = (int)KeyCode.Return,
    Escape = (int)KeyCode.Escape,
    Space = (int)KeyCode.Space,
    A = (int)KeyCode.A,
    D = (int)KeyCode.D,
    E = (int)KeyCode.E,
    H = (int)KeyCode.H,
    P = (int)KeyCode.P,
    Q = (int)KeyCode.Q,
    R = (int)KeyCode.R,
    S = (int)KeyCode.S,
    W = (int)KeyCode.W,
    UpArrow = (int)KeyCode.UpArrow,
    DownArrow = (int)KeyCode.DownArrow,
    RightArrow = (int)KeyCode.RightArrow,
    LeftArrow = (int)KeyCode.LeftArrow,
    F12 = (int)KeyCode.F12,
    LeftShift = (int)KeyCode.LeftShift,
    Mouse0 = (int)KeyCode.Mouse0,
    Mouse1 = (int)KeyCode.Mouse1,
    Mouse2 = (int)KeyCode.Mouse2,
    JoystickButton0 = (int)KeyCode.JoystickButton0,
    JoystickButton1 = (int)KeyCode.JoystickButton1,
    JoystickButton2 = (int)KeyCode.JoystickButton2,
    JoystickButton3 = (int)KeyCode.JoystickButton3,
    JoystickButton4 = (int)KeyCode.JoystickButton4,
    JoystickButton5 = (int)KeyCode.JoystickButton5,
    JoystickButton6 = (int)KeyCode.JoystickButton6,
    JoystickButton7 = (int)KeyCode.JoystickButton7,
    JoystickButton8 = (int)KeyCode.JoystickButton8,
    JoystickButton9 = (int)KeyCode.JoystickButton9
}
