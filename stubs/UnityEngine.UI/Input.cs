// Stand-in for UnityEngine.Input (Unity engine): keys, mouse and axes as the host sets them through the Simulate* calls (not Unity API).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No device is read. The host sets the state between frames; what it sets lasts until the end of the next
    /// frame (frames counted by Time.frameCount): SimulateKeyDown is a one-frame press (GetKeyDown and GetKey in
    /// the next frame, GetKeyUp in the one after); SimulateKeyHold keeps a key held until SimulateKeyUp, whose
    /// release (GetKeyUp) is seen in the next frame. Mouse buttons are keys Mouse0..Mouse6. Scroll, axes and
    /// typed text last one frame. The mouse stays where it was put. EngineLoop.Reset clears it all.
    /// </summary>
    public static class Input
    {
        private sealed class KeyState
        {
            public int downFrame = -1;
            public int upFrame = -1;
            public int heldFrom = int.MaxValue;
            public int heldUntil = -1;
        }

        private static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static int axesFrame = -1;
        private static Vector3 m_MousePosition;
        private static Vector2 m_ScrollDelta;
        private static int scrollFrame = -1;
        private static string m_InputString = string.Empty;
        private static int inputStringFrame = -1;

        static Input()
        {
            EngineLoop.OnReset += ResetSimulation;
        }

        private static int Frame
        {
            get { return Time.frameCount; }
        }

        /// <summary>The frame that state set now is seen in.</summary>
        private static int NextFrame
        {
            get { return Time.frameCount + 1; }
        }

        private static KeyState State(KeyCode key)
        {
            KeyState s;
            if (!keys.TryGetValue(key, out s))
            {
                s = new KeyState();
                keys[key] = s;
            }
            return s;
        }

        private static bool Held(KeyState s, int frame)
        {
            return s.heldFrom <= frame && frame <= s.heldUntil;
        }

        // ------------------------------------------------------------------------------------------------
        // Unity API

        public static bool GetKey(KeyCode key)
        {
            KeyState s;
            return keys.TryGetValue(key, out s) && Held(s, Frame);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            KeyState s;
            return keys.TryGetValue(key, out s) && s.downFrame == Frame;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            KeyState s;
            return keys.TryGetValue(key, out s) && s.upFrame == Frame;
        }

        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        public static Vector3 mousePosition
        {
            get { return m_MousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return scrollFrame == Frame ? m_ScrollDelta : Vector2.zero; }
        }

        public static bool mousePresent
        {
            get { return true; }
        }

        public static bool anyKey
        {
            get
            {
                foreach (KeyState s in keys.Values)
                {
                    if (Held(s, Frame))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyState s in keys.Values)
                {
                    if (s.downFrame == Frame)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static string inputString
        {
            get { return inputStringFrame == Frame ? m_InputString : string.Empty; }
        }

        public static string compositionString
        {
            get { return string.Empty; }
        }

        public static int touchCount
        {
            get { return 0; }
        }

        public static bool touchSupported
        {
            get { return false; }
        }

        public static bool multiTouchEnabled { get; set; }

        public static bool simulateMouseWithTouches { get; set; }

        public static string[] GetJoystickNames()
        {
            return Array.Empty<string>();
        }

        /// <summary>
        /// A value the host set for this frame, else the keyboard's: "Horizontal"/"Vertical" from the arrows and
        /// WASD, "Mouse ScrollWheel" from the scroll. Other axes read 0.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            if (axesFrame == Frame && axes.TryGetValue(axisName, out v))
            {
                return v;
            }
            switch (axisName)
            {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse ScrollWheel":
                    return mouseScrollDelta.y;
                default:
                    return 0f;
            }
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        public static bool GetButton(string buttonName)
        {
            foreach (KeyCode k in ButtonKeys(buttonName))
            {
                if (GetKey(k))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool GetButtonDown(string buttonName)
        {
            foreach (KeyCode k in ButtonKeys(buttonName))
            {
                if (GetKeyDown(k))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool GetButtonUp(string buttonName)
        {
            foreach (KeyCode k in ButtonKeys(buttonName))
            {
                if (GetKeyUp(k))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Releases every key and button and clears axes, scroll and text.</summary>
        public static void ResetInputAxes()
        {
            keys.Clear();
            axes.Clear();
            scrollFrame = -1;
            inputStringFrame = -1;
        }

        private static KeyCode[] ButtonKeys(string buttonName)
        {
            switch (buttonName)
            {
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
                case "Jump": return new[] { KeyCode.Space };
                default: return Array.Empty<KeyCode>();
            }
        }

        private static KeyCode MouseKey(int button)
        {
            if (button < 0 || button > 6)
            {
                throw new ArgumentException("Invalid mouse button index " + button);
            }
            return KeyCode.Mouse0 + button;
        }

        /// <summary>Unity's key names: "a", "1", "space", "return", "up", "left shift", "f1", "[1]", "mouse 0"...</summary>
        private static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Input Key named: " + name + " is unknown");
            }
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z')
            {
                return KeyCode.A + (n[0] - 'a');
            }
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9')
            {
                return KeyCode.Alpha0 + (n[0] - '0');
            }
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
            {
                return KeyCode.Keypad0 + (n[1] - '0');
            }
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb))
            {
                return MouseKey(mb);
            }
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "esc": return KeyCode.Escape;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
            }
            KeyCode parsed;
            if (Enum.TryParse(n.Replace(" ", string.Empty), true, out parsed))
            {
                return parsed;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        // ------------------------------------------------------------------------------------------------
        // Host simulation (not Unity API)

        /// <summary>
        /// A press lasting one frame: the key is down (GetKeyDown) and held (GetKey) in the next frame and is
        /// released by itself after it (GetKeyUp in the frame after).
        /// </summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            KeyState s = State(key);
            int t = NextFrame;
            if (Held(s, t))
            {
                // Already held: it stays held through the next frame, with no second key-down.
                s.heldUntil = Math.Max(s.heldUntil, t);
                if (s.heldUntil == t)
                {
                    s.upFrame = t + 1;
                }
                return;
            }
            s.downFrame = t;
            s.heldFrom = t;
            s.heldUntil = t;
            s.upFrame = t + 1;
        }

        /// <summary>Same as SimulateKeyDown: a one-frame tap.</summary>
        public static void SimulateKeyPress(KeyCode key)
        {
            SimulateKeyDown(key);
        }

        /// <summary>The key goes down in the next frame and stays held until SimulateKeyUp.</summary>
        public static void SimulateKeyHold(KeyCode key)
        {
            KeyState s = State(key);
            int t = NextFrame;
            if (!Held(s, t))
            {
                s.downFrame = t;
                s.heldFrom = t;
            }
            s.heldUntil = int.MaxValue;
            if (s.upFrame > Frame)
            {
                s.upFrame = -1;
            }
        }

        /// <summary>The key is released: not held from the next frame on, and GetKeyUp is true in it.</summary>
        public static void SimulateKeyUp(KeyCode key)
        {
            KeyState s = State(key);
            int t = NextFrame;
            if (!Held(s, t))
            {
                return;
            }
            s.heldUntil = t - 1;
            s.upFrame = t;
        }

        public static void SimulateMouseButtonDown(int button) { SimulateKeyDown(MouseKey(button)); }
        public static void SimulateMouseButtonHold(int button) { SimulateKeyHold(MouseKey(button)); }
        public static void SimulateMouseButtonUp(int button) { SimulateKeyUp(MouseKey(button)); }

        /// <summary>Puts the mouse at a screen position (pixels, origin bottom-left); it stays there.</summary>
        public static void SimulateMouse(Vector2 screenPosition)
        {
            m_MousePosition = new Vector3(screenPosition.x, screenPosition.y, 0f);
        }

        /// <summary>Puts the mouse at a screen position and taps a button there (0 left, 1 right, 2 middle).</summary>
        public static void SimulateMouse(Vector2 screenPosition, int buttonClicked)
        {
            SimulateMouse(screenPosition);
            SimulateMouseButtonDown(buttonClicked);
        }

        public static void SimulateMousePosition(Vector3 screenPosition)
        {
            m_MousePosition = screenPosition;
        }

        /// <summary>The wheel turns by delta (y up) during the next frame.</summary>
        public static void SimulateScroll(Vector2 delta)
        {
            m_ScrollDelta = delta;
            scrollFrame = NextFrame;
        }

        /// <summary>An axis reads value during the next frame (set again every frame for a held stick).</summary>
        public static void SimulateAxis(string axisName, float value)
        {
            if (axesFrame != NextFrame)
            {
                axes.Clear();
                axesFrame = NextFrame;
            }
            axes[axisName] = value;
        }

        /// <summary>Text typed during the next frame (inputString).</summary>
        public static void SimulateInputString(string text)
        {
            m_InputString = text ?? string.Empty;
            inputStringFrame = NextFrame;
        }

        /// <summary>Forgets every simulated key, button, axis, scroll and text, and puts the mouse at the origin.</summary>
        public static void ResetSimulation()
        {
            ResetInputAxes();
            m_MousePosition = Vector3.zero;
        }
    }
}
