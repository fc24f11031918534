// Stand-in for Unity (UnityEngine.Input, KeyCode): keys and the mouse as set by the player loop's typed
// commands: a pressed key or button is down for one frame and held while the command's frames run.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, RightArrow, LeftArrow, KeypadEnter, Period, Comma, Minus, Equals, BackQuote, Slash,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
    }

    public static partial class Input
    {
        internal static readonly HashSet<KeyCode> held = new(), down = new(), up = new();

        public static Vector3 mousePosition { get; internal set; } = new(Screen.width / 2f, Screen.height / 2f);
        public static bool anyKey => held.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        internal static float scrollWheel;
        /// <summary>"Mouse ScrollWheel": 0.1 a notch in the frame of a scroll command; no joystick, other axes rest at 0.</summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scrollWheel : 0f;

        internal static void Press(KeyCode key) { if (held.Add(key)) down.Add(key); }
        internal static void Release(KeyCode key) { if (held.Remove(key)) up.Add(key); }

        /// <summary>After a frame: what went down is now only held, what went up is gone.</summary>
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            scrollWheel = 0f;
        }
    }
}
