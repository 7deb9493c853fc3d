// Stand-in for the Unity engine's input, time and cursor (UnityEngine core): Input fed by the host
// (EngineHost.KeyDown/KeyUp/MouseMove/MouseButton/Scroll), with per-frame edges; KeyCode with
// Unity's numeric values; Time and Cursor.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly List<KeyValuePair<KeyCode, bool>> s_Fed = new List<KeyValuePair<KeyCode, bool>>();
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        internal static Vector2 s_MousePosition;
        internal static float s_PendingScroll;
        private static Vector2 s_LastMousePosition;
        private static Vector2 s_MouseDelta;
        private static float s_Scroll;

        internal static void Feed(KeyCode key, bool down) => s_Fed.Add(new KeyValuePair<KeyCode, bool>(key, down));

        // What the host fed since the last frame becomes this frame's state and edges.
        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyValuePair<KeyCode, bool> e in s_Fed)
            {
                if (e.Value && s_Held.Add(e.Key))
                {
                    s_Down.Add(e.Key);
                }
                else if (!e.Value && s_Held.Remove(e.Key))
                {
                    s_Up.Add(e.Key);
                }
            }
            s_Fed.Clear();
            s_MouseDelta = s_MousePosition - s_LastMousePosition;
            s_LastMousePosition = s_MousePosition;
            s_Scroll = s_PendingScroll;
            s_PendingScroll = 0;
        }

        internal static void Clear()
        {
            s_Fed.Clear();
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_MousePosition = s_LastMousePosition = s_MouseDelta = Vector2.zero;
            s_PendingScroll = s_Scroll = 0;
        }

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool anyKey => s_Held.Count > 0 || s_Down.Count > 0;
        public static Vector3 mousePosition => s_MousePosition;
        /// <summary>
        /// Horizontal scrolling is always 0 in this stub, while Unity also reports it in x.
        /// </summary>
        public static Vector2 mouseScrollDelta => new Vector2(0, s_Scroll);

        // Only the mouse axes: the move since the previous frame, times 0.1.
        public static float GetAxis(string axisName)
            => axisName == "Mouse X" ? s_MouseDelta.x * 0.1f : axisName == "Mouse Y" ? s_MouseDelta.y * 0.1f : 0f;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Quote = 39,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59,
        Equals = 61,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Time
    {
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => EngineHost.s_InFixedStep ? fixedDeltaTime : EngineHost.FrameTime;
        public static float time => EngineHost.s_Time;
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    // Nothing is drawn, so there is no cursor to change.
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }
}
