// Stand-in for UnityEngine.Input (Unity engine): keys as the host sets them through the Simulate* calls (not Unity API), and the axes read from them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// No device is read. The host sets the state between frames; what it sets lasts until the end of the next
    /// frame (frames counted by Time.frameCount): SimulateKeyDown is a one-frame press (GetKeyDown and GetKey in
    /// the next frame). EngineLoop.Reset clears it all.
    /// </summary>
    public static class Input
    {
        private sealed class KeyState
        {
            public int downFrame = -1;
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

        public static Vector3 mousePosition
        {
            get { return m_MousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            get { return scrollFrame == Frame ? m_ScrollDelta : Vector2.zero; }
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

        /// <summary>Releases every key and button and clears axes, scroll and text.</summary>
        public static void ResetInputAxes()
        {
            keys.Clear();
            axes.Clear();
            scrollFrame = -1;
            inputStringFrame = -1;
        }

        // ------------------------------------------------------------------------------------------------
        // Host simulation (not Unity API)

        /// <summary>
        /// A press lasting one frame: the key is down (GetKeyDown) and held (GetKey) in the next frame and is
        /// released by itself after it.
        /// </summary>
        public static void SimulateKeyDown(KeyCode key)
        {
            KeyState s = State(key);
            int t = NextFrame;
            if (Held(s, t))
            {
                // Already held: it stays held through the next frame, with no second key-down.
                s.heldUntil = Math.Max(s.heldUntil, t);
                return;
            }
            s.downFrame = t;
            s.heldFrom = t;
            s.heldUntil = t;
        }

        /// <summary>Same as SimulateKeyDown: a one-frame tap.</summary>
        public static void SimulateKeyPress(KeyCode key)
        {
            SimulateKeyDown(key);
        }

        /// <summary>Forgets every simulated key, button, axis, scroll and text, and puts the mouse at the origin.</summary>
        public static void ResetSimulation()
        {
            ResetInputAxes();
            m_MousePosition = Vector3.zero;
        }
    }
}
