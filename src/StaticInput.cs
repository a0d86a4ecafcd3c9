using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's input: which GameInput is pressed, from the key bindings (defaults below, then the
/// player's ones in OConfig) over UnityEngine.Input, and which focus group the keys drive.
/// </summary>
public static class StaticInput
{
    /// <summary>
    /// The action maps of a controller: the village (grid) or the menus.
    /// </summary>
    public enum ActionSetHandle
    {
        GameControls,
        MenuControls
    }

    /// <summary>
    /// The values of the global InputSystem, under the name InputFocusGroup uses.
    /// </summary>
    public static class InputSystem
    {
        public const global::InputSystem Mouse = global::InputSystem.Mouse;
    }

    public const bool ENABLE_NATIVE_CONTROLLER = false;

    /// <summary>
    /// A stick or trigger read below this counts as still.
    /// </summary>
    private const float AXIS_DEADZONE = 0.5f;

    private static global::InputSystem currentInputSystem = global::InputSystem.Mouse;

    private static Dictionary<GameInput, KeyBinding> bindings;

    /// <summary>
    /// The options the bindings were read from: new options (loaded, reset) are read again.
    /// </summary>
    private static OConfig bindingsSource;

    private static readonly List<IControllerUI> registeredUIs = new List<IControllerUI>();

    private static readonly List<InputFocusGroupNonGeneric> focusStack = new List<InputFocusGroupNonGeneric>();

    /// <summary>
    /// The frame of the last switch of input system: input of that frame is not taken.
    /// </summary>
    private static int switchFrame = -1;

    public static InputFocusGroupNonGeneric lastFocusGroup;

    public static ActionSetHandle CurrentActionSet { get; private set; } = ActionSetHandle.GameControls;

    public static bool IsFocusingOnGrid { get; private set; }

    public static global::InputSystem CurrentInputSystem
    {
        get { return currentInputSystem; }
    }

    /// <summary>
    /// The key of every bindable input, for the keyboard and the controller.
    /// </summary>
    public static Dictionary<GameInput, KeyBinding> Bindings
    {
        get
        {
            if (bindings == null || bindingsSource != OConfig.Instance)
            {
                bindingsSource = OConfig.Instance;
                bindings = CreateBindings();
            }
            return bindings;
        }
    }

    /// <summary>
    /// True in the frame an input system was switched to, so the key that switched is not taken twice.
    /// </summary>
    public static bool BlockPostSwitch
    {
        get { return switchFrame == Time.frameCount; }
    }

    /// <summary>
    /// The main button of a focus group (controller: A; keyboard: the main action or accept).
    /// </summary>
    public static bool ButtonMainDown
    {
        get { return InputDown(GameInput.mainAction) || InputDown(GameInput.accept); }
    }

    /// <summary>
    /// The shortcut that skips to the end of what is shown (texts, animations).
    /// </summary>
    public static bool ActionShortcutJump
    {
        get { return InputDown(GameInput.accept); }
    }

    #region Bindings

    private static Dictionary<GameInput, KeyBinding> CreateBindings()
    {
        var dict = new Dictionary<GameInput, KeyBinding>();
        AddDefault(dict, GameInput.mainAction, SharedKey.Mouse0, SharedKey.JoystickButton0);
        AddDefault(dict, GameInput.secondaryAction, SharedKey.Mouse1, SharedKey.JoystickButton2);
        AddDefault(dict, GameInput.back, SharedKey.Escape, SharedKey.JoystickButton1);
        AddDefault(dict, GameInput.accept, SharedKey.Return, SharedKey.JoystickButton0);
        AddDefault(dict, GameInput.passTurn, SharedKey.Space, SharedKey.JoystickButton3);
        AddDefault(dict, GameInput.pause, SharedKey.P, SharedKey.JoystickButton7);
        AddDefault(dict, GameInput.openResearch, SharedKey.R, SharedKey.JoystickButton6);
        AddDefault(dict, GameInput.optionAgepedia, SharedKey.Tab, SharedKey.JoystickButton8);
        AddDefault(dict, GameInput.optionHints, SharedKey.H, SharedKey.JoystickButton9);
        AddDefault(dict, GameInput.moveUp, SharedKey.UpArrow, SharedKey.None);
        AddDefault(dict, GameInput.moveDown, SharedKey.DownArrow, SharedKey.None);
        AddDefault(dict, GameInput.moveLeft, SharedKey.LeftArrow, SharedKey.None);
        AddDefault(dict, GameInput.moveRight, SharedKey.RightArrow, SharedKey.None);
        AddDefault(dict, GameInput.cameraUp, SharedKey.W, SharedKey.None);
        AddDefault(dict, GameInput.cameraDown, SharedKey.S, SharedKey.None);
        AddDefault(dict, GameInput.cameraLeft, SharedKey.A, SharedKey.None);
        AddDefault(dict, GameInput.cameraRight, SharedKey.D, SharedKey.None);
        AddDefault(dict, GameInput.cameraPan, SharedKey.Mouse2, SharedKey.None);
        AddDefault(dict, GameInput.cameraZoomIn, SharedKey.E, SharedKey.JoystickButton5);
        AddDefault(dict, GameInput.cameraZoomOut, SharedKey.Q, SharedKey.JoystickButton4);
        AddDefault(dict, GameInput.shift, SharedKey.LeftShift, SharedKey.None);
        AddDefault(dict, GameInput.takeScreenshot, SharedKey.F12, SharedKey.None);

        // The player's own keys (0 = keep the default).
        OConfig config = OConfig.Instance;
        foreach (var pair in dict)
        {
            int index = (int)pair.Key;
            if (config.KeyBindings_Keyboard != null && index < config.KeyBindings_Keyboard.Length && config.KeyBindings_Keyboard[index] != 0)
            {
                pair.Value.SetKey(global::InputSystem.MouseAndKeyboard, (SharedKey)config.KeyBindings_Keyboard[index]);
            }
            if (config.KeyBindings_Controller != null && index < config.KeyBindings_Controller.Length && config.KeyBindings_Controller[index] != 0)
            {
                pair.Value.SetKey(global::InputSystem.Controller, (SharedKey)config.KeyBindings_Controller[index]);
            }
        }
        return dict;
    }

    private static void AddDefault(Dictionary<GameInput, KeyBinding> dict, GameInput input, SharedKey keyboard, SharedKey controller)
    {
        var binding = new KeyBinding();
        binding.SetKey(global::InputSystem.MouseAndKeyboard, keyboard);
        binding.SetKey(global::InputSystem.Controller, controller);
        dict[input] = binding;
    }

    /// <summary>
    /// The bindings of Mouse are the MouseAndKeyboard ones.
    /// </summary>
    private static global::InputSystem BindingSystem(global::InputSystem system)
    {
        return system == global::InputSystem.Controller ? global::InputSystem.Controller : global::InputSystem.MouseAndKeyboard;
    }

    public static void SetBinding(GameInput input, SharedKey key, global::InputSystem system)
    {
        KeyBinding binding;
        if (!Bindings.TryGetValue(input, out binding))
        {
            binding = new KeyBinding();
            Bindings[input] = binding;
        }
        binding.SetKey(BindingSystem(system), key);
    }

    public static SharedKey GetBinding(GameInput input, global::InputSystem system)
    {
        KeyBinding binding;
        return Bindings.TryGetValue(input, out binding) ? binding.GetKey(BindingSystem(system)) : SharedKey.None;
    }

    /// <summary>
    /// Whether the input has a key on that system: the analog pan is the controller's only, the
    /// camera drag, shift and screenshots are the keyboard's only.
    /// </summary>
    public static bool IsKeyValidForSystem(GameInput input, global::InputSystem system)
    {
        if (input == GameInput.NONE || input == GameInput.COUNT)
        {
            return false;
        }
        if (BindingSystem(system) == global::InputSystem.Controller)
        {
            if (input == GameInput.AnalogCameraPan_Joystick)
            {
                return true;
            }
            return GetBinding(input, system) != SharedKey.None;
        }
        if (input == GameInput.AnalogCameraPan_Joystick)
        {
            return false;
        }
        return GetBinding(input, system) != SharedKey.None;
    }

    #endregion Bindings

    #region Reading

    /// <summary>
    /// The keys that trigger the input now: the keyboard's, and the controller's when one is in use.
    /// </summary>
    private static IEnumerable<KeyCode> KeysOf(GameInput input)
    {
        SharedKey keyboard = GetBinding(input, global::InputSystem.MouseAndKeyboard);
        if (keyboard != SharedKey.None)
        {
            yield return (KeyCode)keyboard;
        }
        SharedKey controller = GetBinding(input, global::InputSystem.Controller);
        if (controller != SharedKey.None && controller != keyboard)
        {
            yield return (KeyCode)controller;
        }
    }

    /// <summary>
    /// The input was pressed in this frame. Unless told otherwise, nothing but back (which closes
    /// what is open at once) is taken in the frame of an input system switch.
    /// </summary>
    public static bool InputDown(GameInput input, bool blockedPostSwitch = true)
    {
        if (blockedPostSwitch && BlockPostSwitch && input != GameInput.back)
        {
            return false;
        }
        foreach (var key in KeysOf(input))
        {
            if (Input.GetKeyDown(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The input is held.
    /// </summary>
    public static bool InputKeep(GameInput input)
    {
        foreach (var key in KeysOf(input))
        {
            if (Input.GetKey(key))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A navigation step: the key held, or the controller's stick pushed that way.
    /// </summary>
    public static bool DetectMove(GameInput input)
    {
        if (InputKeep(input))
        {
            return true;
        }
        if (currentInputSystem != global::InputSystem.Controller)
        {
            return false;
        }
        switch (input)
        {
            case GameInput.moveUp:
                return Input.GetAxis("Vertical") > AXIS_DEADZONE;
            case GameInput.moveDown:
                return Input.GetAxis("Vertical") < -AXIS_DEADZONE;
            case GameInput.moveRight:
                return Input.GetAxis("Horizontal") > AXIS_DEADZONE;
            case GameInput.moveLeft:
                return Input.GetAxis("Horizontal") < -AXIS_DEADZONE;
            default:
                return false;
        }
    }

    /// <summary>
    /// The controller's left stick along one axis (the keys are read apart, by InputKeep).
    /// </summary>
    public static float InputAxis(GameInput input, bool vertical)
    {
        if (currentInputSystem != global::InputSystem.Controller)
        {
            return 0f;
        }
        return Input.GetAxis(vertical ? "Vertical" : "Horizontal");
    }

    /// <summary>
    /// The controller's right stick: x, y.
    /// </summary>
    public static float[] InputDualAxis(GameInput input)
    {
        if (currentInputSystem != global::InputSystem.Controller)
        {
            return new float[] { 0f, 0f };
        }
        return new float[] { Input.GetAxis("RightStickHorizontal"), Input.GetAxis("RightStickVertical") };
    }

    /// <summary>
    /// The scroll of a list: the wheel, or the controller's right stick.
    /// </summary>
    public static float ScrollAxisDelta(bool vertical)
    {
        if (currentInputSystem == global::InputSystem.Controller)
        {
            return Input.GetAxis(vertical ? "RightStickVertical" : "RightStickHorizontal");
        }
        return vertical ? Input.mouseScrollDelta.y : Input.mouseScrollDelta.x;
    }

    public static bool IsMouseOnScreen()
    {
        Vector3 p = Input.mousePosition;
        return p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height;
    }

    /// <summary>
    /// Does nothing.
    /// </summary>
    public static void TriggerVibrationExtended(float leftMotor, float rightMotor, float leftTrigger, float rightTrigger)
    {
    }

    #endregion Reading

    #region Input system

    public static void RegisterUI(IControllerUI ui)
    {
        if (!registeredUIs.Contains(ui))
        {
            registeredUIs.Add(ui);
        }
        ui.OnChangeInputSystem();
    }

    /// <summary>
    /// The player now plays with this system: the registered UIs and the cursor follow.
    /// </summary>
    public static void SwitchInputSystem(global::InputSystem system)
    {
        bool fromMouse = currentInputSystem == global::InputSystem.Mouse && system != global::InputSystem.Mouse;
        if (system != currentInputSystem)
        {
            switchFrame = Time.frameCount;
        }
        currentInputSystem = system;
        // The keys take the focus up where the mouse left it.
        if (fromMouse && lastFocusGroup != null && lastFocusGroup.gameObject.activeInHierarchy)
        {
            lastFocusGroup.StartFocusing();
        }

        registeredUIs.RemoveAll(ui => ui == null || (ui is Object o && o == null));
        foreach (var ui in registeredUIs.ToArray())
        {
            ui.OnChangeInputSystem();
        }
        if (Game.I != null && Game.I.cursorGui != null)
        {
            Game.I.cursorGui.Show(true);
        }
    }

    /// <summary>
    /// The player plays with what was used last: a key (the keyboard), a joystick button (the
    /// controller) or the mouse moved.
    /// </summary>
    public static void DetectInputSystem(bool mouseMoved)
    {
        global::InputSystem system = currentInputSystem;
        if (Input.anyKeyDown)
        {
            for (KeyCode key = KeyCode.Backspace; key <= KeyCode.Joystick8Button19; key++)
            {
                if (Input.GetKeyDown(key) && (key < KeyCode.Mouse0 || key > KeyCode.Mouse6))
                {
                    system = key >= KeyCode.JoystickButton0 ? global::InputSystem.Controller : global::InputSystem.MouseAndKeyboard;
                }
            }
        }
        else if (mouseMoved)
        {
            system = global::InputSystem.Mouse;
        }
        if (system != currentInputSystem)
        {
            SwitchInputSystem(system);
        }
    }

    public static void SwitchToActionSetHandle(ActionSetHandle handle)
    {
        CurrentActionSet = handle;
        RefreshStoppingGridFocusFlag();
    }

    #endregion Input system

    #region Focus

    /// <summary>
    /// Whether the keys now drive the village grid rather than a menu.
    /// </summary>
    public static void RefreshStoppingGridFocusFlag()
    {
        IsFocusingOnGrid = FocusGroupStatics.CurrentlyFocused is GridInputFocusGroup
            || (FocusGroupStatics.CurrentlyFocused == null && CurrentActionSet == ActionSetHandle.GameControls);
    }

    public static void ForceInGameStartFocusOn(InputFocusGroupNonGeneric group)
    {
        if (group == null)
        {
            return;
        }
        group.StartFocusing();
        lastFocusGroup = group;
        RefreshStoppingGridFocusFlag();
    }

    public static void ForceInGameStartFocusOn<T>(InputFocusGroup<T> group, T item = null) where T : MonoBehaviour
    {
        if (group == null)
        {
            return;
        }
        group.StartFocusing(item);
        RefreshStoppingGridFocusFlag();
    }

    public static void ForceInGameStopFocusOn(InputFocusGroupNonGeneric group)
    {
        if (group == null)
        {
            return;
        }
        group.StopFocusing();
        focusStack.Remove(group);
        RefreshStoppingGridFocusFlag();
    }

    /// <summary>
    /// Focuses on the group, remembering the one focused before so that RevertToLastInStack goes back to it.
    /// </summary>
    public static void AddToStackAndFocus(InputFocusGroupNonGeneric group)
    {
        if (group == null)
        {
            return;
        }
        InputFocusGroupNonGeneric previous = FocusGroupStatics.CurrentlyFocused != null ? FocusGroupStatics.CurrentlyFocused : lastFocusGroup;
        if (previous != null && previous != group)
        {
            focusStack.Remove(previous);
            focusStack.Add(previous);
        }
        focusStack.Remove(group);
        ForceInGameStartFocusOn(group);
    }

    /// <summary>
    /// Focuses back on the last group of the stack still there; false when there is none.
    /// </summary>
    public static bool RevertToLastInStack()
    {
        while (focusStack.Count > 0)
        {
            InputFocusGroupNonGeneric last = focusStack[focusStack.Count - 1];
            focusStack.RemoveAt(focusStack.Count - 1);
            if (last != null && last.gameObject.activeInHierarchy && last != FocusGroupStatics.CurrentlyFocused)
            {
                if (FocusGroupStatics.CurrentlyFocused != null && FocusGroupStatics.CurrentlyFocused != last)
                {
                    FocusGroupStatics.CurrentlyFocused.StopFocusing();
                }
                ForceInGameStartFocusOn(last);
                return true;
            }
        }
        return false;
    }

    #endregion Focus
}
