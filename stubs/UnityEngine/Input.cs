// Stand-in for the Unity engine (not the real engine): Input (nothing pressed unless simulated), Event, EventType, KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7,
        Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14,
        DragExited = 15, ContextClick = 16, MouseEnterWindow = 20, MouseLeaveWindow = 21,
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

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
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        private static readonly List<(KeyCode key, bool down, char ch)> s_queue = new List<(KeyCode, bool, char)>();
        private static Vector3 s_mouse;

        public static Vector3 mousePosition => s_mouse;
        public static bool GetKey(KeyCode key) => s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_up.Contains(key);
        public static bool GetKey(string name) => GetKey(ParseKey(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ParseKey(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ParseKey(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKey => s_held.Count > 0;
        public static bool anyKeyDown => s_down.Count > 0;
        public static string inputString { get; private set; } = "";
        public static float GetAxis(string axisName) => 0f;
        public static int touchCount => 0;
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 acceleration => Vector3.zero;
        public static string compositionString => "";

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
            s_up.Clear();
            inputString = "";
            var events = new List<Event>();
            foreach (var q in s_queue)
            {
                bool mouse = q.key >= KeyCode.Mouse0 && q.key <= KeyCode.Mouse6;
                if (q.down) { if (s_held.Add(q.key)) s_down.Add(q.key); }
                else if (s_held.Remove(q.key)) s_up.Add(q.key);
                if (q.down && q.ch != '\0') inputString += q.ch;
                var e = new Event { mousePosition = GuiMousePosition, modifiers = Modifiers() };
                if (mouse) { e.type = q.down ? EventType.MouseDown : EventType.MouseUp; e.button = q.key - KeyCode.Mouse0; e.clickCount = 1; }
                else { e.type = q.down ? EventType.KeyDown : EventType.KeyUp; e.keyCode = q.key; e.character = q.ch; }
                events.Add(e);
            }
            s_queue.Clear();
            return events;
        }

        private static EventModifiers Modifiers() =>
            (s_held.Contains(KeyCode.LeftShift) || s_held.Contains(KeyCode.RightShift) ? EventModifiers.Shift : 0)
            | (s_held.Contains(KeyCode.LeftControl) || s_held.Contains(KeyCode.RightControl) ? EventModifiers.Control : 0)
            | (s_held.Contains(KeyCode.LeftAlt) || s_held.Contains(KeyCode.RightAlt) ? EventModifiers.Alt : 0);

        internal static void ResetState()
        {
            s_held.Clear(); s_down.Clear(); s_up.Clear(); s_queue.Clear();
            s_mouse = Vector3.zero;
            inputString = "";
        }

        /// <summary>Unity's key names: "a", "1", "space", "return", "escape", "up", "left shift", "f1", "[0]", "mouse 0" ...</summary>
        internal static KeyCode ParseKey(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1)
            {
                char c = n[0];
                if (c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || c >= ' ' && c < 'a') return (KeyCode)c;
            }
            if (n.StartsWith("[") && n.EndsWith("]") && n.Length == 3 && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.StartsWith("mouse ") && int.TryParse(n.Substring(6), out int mb)) return KeyCode.Mouse0 + mb;
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "page up": return KeyCode.PageUp;
                case "page down": return KeyCode.PageDown;
                case "left shift": return KeyCode.LeftShift;
                case "right shift": return KeyCode.RightShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left alt": return KeyCode.LeftAlt;
                case "right alt": return KeyCode.RightAlt;
            }
            if (Enum.TryParse(n.Replace(" ", ""), true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public class Event
    {
        public static Event current { get; set; }

        public Event() { }

        public Event(Event other)
        {
            if (other == null) return;
            type = other.type; rawType = other.rawType; keyCode = other.keyCode; character = other.character;
            button = other.button; clickCount = other.clickCount; mousePosition = other.mousePosition; delta = other.delta;
            modifiers = other.modifiers; commandName = other.commandName;
        }

        private EventType m_type;
        public EventType type { get => m_type; set { m_type = value; if (value != EventType.Used) rawType = value; } }
        public EventType rawType { get; private set; }
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public EventModifiers modifiers { get; set; }
        public string commandName { get; set; } = "";

        public bool shift { get => Has(EventModifiers.Shift); set => Set(EventModifiers.Shift, value); }
        public bool control { get => Has(EventModifiers.Control); set => Set(EventModifiers.Control, value); }
        public bool alt { get => Has(EventModifiers.Alt); set => Set(EventModifiers.Alt, value); }
        public bool command { get => Has(EventModifiers.Command); set => Set(EventModifiers.Command, value); }
        private bool Has(EventModifiers m) => (modifiers & m) != 0;
        private void Set(EventModifiers m, bool on) => modifiers = on ? modifiers | m : modifiers & ~m;

        public bool isMouse => m_type == EventType.MouseDown || m_type == EventType.MouseUp || m_type == EventType.MouseMove
                               || m_type == EventType.MouseDrag || m_type == EventType.ContextClick;
        public bool isKey => m_type == EventType.KeyDown || m_type == EventType.KeyUp;

        public void Use() => m_type = EventType.Used;

        /// <summary>A KeyDown event from a key string: modifier prefixes &amp; (alt), ^ (control), % (command), # (shift), then a key name.</summary>
        public static Event KeyboardEvent(string key)
        {
            var e = new Event { type = EventType.KeyDown };
            int i = 0;
            for (; i < key.Length - 1 && "&^%#".IndexOf(key[i]) >= 0; i++)
                e.modifiers |= key[i] == '&' ? EventModifiers.Alt : key[i] == '^' ? EventModifiers.Control
                    : key[i] == '%' ? EventModifiers.Command : EventModifiers.Shift;
            string rest = key.Substring(i);
            if (rest.Length == 1)
            {
                char c = rest[0];
                e.character = c;
                char lc = char.ToLowerInvariant(c);
                if (lc >= ' ' && lc <= '~') e.keyCode = (KeyCode)lc;
                return e;
            }
            switch (rest.ToLowerInvariant())
            {
                case "return": e.keyCode = KeyCode.Return; e.character = '\n'; break;
                case "enter": e.keyCode = KeyCode.KeypadEnter; e.character = '\n'; break;
                case "tab": e.keyCode = KeyCode.Tab; e.character = '\t'; break;
                case "space": e.keyCode = KeyCode.Space; e.character = ' '; break;
                case "up": e.keyCode = KeyCode.UpArrow; break;
                case "down": e.keyCode = KeyCode.DownArrow; break;
                case "left": e.keyCode = KeyCode.LeftArrow; break;
                case "right": e.keyCode = KeyCode.RightArrow; break;
                case "pgup": e.keyCode = KeyCode.PageUp; break;
                case "pgdown": e.keyCode = KeyCode.PageDown; break;
                default:
                    e.keyCode = Enum.TryParse(rest, true, out KeyCode k) ? k : KeyCode.None;
                    break;
            }
            return e;
        }

        public override string ToString() => "Event:" + m_type + (isKey ? " " + keyCode : isMouse ? " button " + button + " at " + mousePosition : "");
    }
}
