// Stand-in for Unity's Input (mouse, keys and touches fed by the host for the coming frame), so the scripts can run without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool mouseDown;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Dictionary<string, KeyCode> names;

        public static void SetMouse(Vector3 screenPos, bool buttonDown) { mouse = screenPos; mouseDown = buttonDown; }
        public static void PressKey(KeyCode key) => keys.Add(key);
        internal static void EndFrame() { mouseDown = false; keys.Clear(); }
        internal static void Reset() { EndFrame(); mouse = Vector3.zero; }

        public static Vector3 mousePosition => mouse;
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static bool anyKey => anyKeyDown;
        public static bool anyKeyDown => keys.Count > 0 || mouseDown;
        /// <summary>
        /// Only button 0 exists here; Unity also reports the right and middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseDown;
        /// <summary>
        /// Releases are never reported: this and both GetKeyUp overloads always return false, while
        /// Unity returns true on the frame a button or key is released.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => false;

        /// <summary>
        /// A pressed key lasts only one frame, since EndFrame clears the set after each Step, so
        /// GetKey matches GetKeyDown here; in Unity, GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyDown(string name) => keys.Contains(KeyByName(name));
        public static bool GetKey(string name) => keys.Contains(KeyByName(name));
        public static bool GetKeyUp(string name) { KeyByName(name); return false; }

        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        static KeyCode KeyByName(string name)
        {
            if (names == null)
            {
                names = new Dictionary<string, KeyCode>();
                foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) names[k.ToString().ToLowerInvariant()] = k;
                for (int i = 0; i <= 9; i++) { names[i.ToString()] = KeyCode.Alpha0 + i; names["[" + i + "]"] = KeyCode.Keypad0 + i; }
                foreach (var (n, k) in new[] { ("up", KeyCode.UpArrow), ("down", KeyCode.DownArrow), ("left", KeyCode.LeftArrow),
                    ("right", KeyCode.RightArrow), ("enter", KeyCode.KeypadEnter), ("left shift", KeyCode.LeftShift),
                    ("right shift", KeyCode.RightShift), ("left ctrl", KeyCode.LeftControl), ("right ctrl", KeyCode.RightControl),
                    ("left alt", KeyCode.LeftAlt), ("right alt", KeyCode.RightAlt), ("page up", KeyCode.PageUp),
                    ("page down", KeyCode.PageDown), ("caps lock", KeyCode.CapsLock), ("mouse 0", KeyCode.Mouse0),
                    ("mouse 1", KeyCode.Mouse1), ("-", KeyCode.Minus), ("=", KeyCode.Equals), (",", KeyCode.Comma), (".", KeyCode.Period),
                    ("/", KeyCode.Slash), (";", KeyCode.Semicolon), ("'", KeyCode.Quote), ("[", KeyCode.LeftBracket), ("]", KeyCode.RightBracket) })
                    names[n] = k;
            }
            if (!names.TryGetValue(name, out KeyCode key)) throw new ArgumentException("Input Key named: " + name + " is unknown");
            return key;
        }
    }
}
