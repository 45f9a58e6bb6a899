// Stand-in for the Unity engine (not the real engine): Input (nothing pressed unless simulated), Event, EventType, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7,
        Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
        DragExited = 15, ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21,
    }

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
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305,
        LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310,
        LeftApple = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317,
        Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    /// <summary>Reports nothing pressed unless a host or test calls the Simulate* methods; a simulated change takes
    /// effect at the next EngineHost.Frame() (GetKeyDown is true during that frame) and is also sent to OnGUI as an Event.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool down, char ch)> s_queue = new List<(KeyCode, bool, char)>();
        private static Vector3 s_mouse;

        /// <summary>
        /// Gives back the Vector3 last passed to SimulateMousePosition, z included, whereas Unity's
        /// mousePosition always has z equal to 0.
        /// </summary>
        public static Vector3 mousePosition => s_mouse;
        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        // ---- host side ----

        /// <summary>Presses a key (or a mouse button, KeyCode.Mouse0..6) from the next frame on; ch is the typed character, if any.</summary>
        public static void SimulateKeyDown(KeyCode key, char ch = '\0') => s_queue.Add((key, true, ch));
        public static void SimulateKeyUp(KeyCode key) => s_queue.Add((key, false, '\0'));
        public static void SimulateMouseButton(int button, bool down) => s_queue.Add((KeyCode.Mouse0 + button, down, '\0'));
        /// <summary>Screen coordinates, origin bottom left (as Input.mousePosition).</summary>
        public static void SimulateMousePosition(Vector3 position) => s_mouse = position;

        /// <summary>Mouse position in GUI coordinates (origin top left).</summary>
        internal static Vector2 GuiMousePosition => new Vector2(s_mouse.x, Screen.height - s_mouse.y);

        internal static List<Event> BeginFrame()
        {
            s_down.Clear();
            var events = new List<Event>();
            foreach (var q in s_queue)
            {
                bool mouse = q.key >= KeyCode.Mouse0 && q.key <= KeyCode.Mouse6;
                if (q.down) { if (s_held.Add(q.key)) s_down.Add(q.key); }
                else s_held.Remove(q.key);
                var e = new Event { mousePosition = GuiMousePosition };
                if (mouse) { e.type = q.down ? EventType.MouseDown : EventType.MouseUp; e.button = q.key - KeyCode.Mouse0; }
                else { e.type = q.down ? EventType.KeyDown : EventType.KeyUp; e.keyCode = q.key; e.character = q.ch; }
                events.Add(e);
            }
            s_queue.Clear();
            return events;
        }
    }

    public class Event
    {
        public static Event current { get; set; }

        private EventType m_type;
        public EventType type { get => m_type; set { m_type = value; if (value != EventType.Used) rawType = value; } }
        public EventType rawType { get; private set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }

        public bool isMouse => m_type == EventType.MouseDown || m_type == EventType.MouseUp || m_type == EventType.MouseMove
                               || m_type == EventType.MouseDrag || m_type == EventType.ContextClick;
        public bool isKey => m_type == EventType.KeyDown || m_type == EventType.KeyUp;

        public void Use() => m_type = EventType.Used;

        public override string ToString() => "Event:" + m_type + (isKey ? " " + keyCode : isMouse ? " button " + button + " at " + mousePosition : "");
    }
}
