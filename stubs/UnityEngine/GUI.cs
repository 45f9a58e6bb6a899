// Stand-in for the Unity engine (not the real engine): immediate-mode GUI that keeps style state, measures text
// deterministically and draws nothing. With EngineHost.DrawLog, GUI.Label/DrawTexture/Button/RepeatButton/Toggle/HorizontalSlider, the GUILayout
// Label/Button/Toggle/TextField/TextArea (and Graphics.DrawTexture and GUITexture) each print one line.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum TextClipping { Overflow = 0, Clip = 1 }

    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class GUIContent
    {
        public string text { get; set; } = "";

        public GUIContent(string text) { this.text = text ?? ""; }
        public GUIContent(GUIContent src) { if (src != null) text = src.text; }

        public override string ToString() => text;
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;

        public GUIStyleState() { }
        public GUIStyleState(GUIStyleState other) { if (other != null) { background = other.background; textColor = other.textColor; } }
    }

    /// <summary>
    /// Style with real state. Measuring: character width = size * 0.5 (size = fontSize, or 13 when 0);
    /// lineHeight = fontSize * 1.2, or 16 when fontSize is 0.
    /// </summary>
    public class GUIStyle
    {
        public string name { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; } = FontStyle.Normal;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
        public bool wordWrap { get; set; }
        public TextClipping clipping { get; set; } = TextClipping.Overflow;
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }

        public GUIStyleState normal { get => _normal; set => _normal = value ?? new GUIStyleState(); }
        public GUIStyleState hover { get => _hover; set => _hover = value ?? new GUIStyleState(); }
        public GUIStyleState active { get => _active; set => _active = value ?? new GUIStyleState(); }
        public GUIStyleState focused { get => _focused; set => _focused = value ?? new GUIStyleState(); }
        public GUIStyleState onNormal { get => _onNormal; set => _onNormal = value ?? new GUIStyleState(); }
        public GUIStyleState onHover { get => _onHover; set => _onHover = value ?? new GUIStyleState(); }
        public GUIStyleState onActive { get => _onActive; set => _onActive = value ?? new GUIStyleState(); }
        public GUIStyleState onFocused { get => _onFocused; set => _onFocused = value ?? new GUIStyleState(); }
        private GUIStyleState _normal = new GUIStyleState(), _hover = new GUIStyleState(), _active = new GUIStyleState(), _focused = new GUIStyleState();
        private GUIStyleState _onNormal = new GUIStyleState(), _onHover = new GUIStyleState(), _onActive = new GUIStyleState(), _onFocused = new GUIStyleState();

        public GUIStyle() { }

        /// <summary>Copies every property; the state objects are copied, not shared.</summary>
        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            clipping = other.clipping;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            _normal = new GUIStyleState(other._normal);
            _hover = new GUIStyleState(other._hover);
            _active = new GUIStyleState(other._active);
            _focused = new GUIStyleState(other._focused);
            _onNormal = new GUIStyleState(other._onNormal);
            _onHover = new GUIStyleState(other._onHover);
            _onActive = new GUIStyleState(other._onActive);
            _onFocused = new GUIStyleState(other._onFocused);
        }

        /// <summary>Looks the name up in GUI.skin; a new style with that name when the skin has none.</summary>
        public static implicit operator GUIStyle(string str)
        {
            GUIStyle found = string.IsNullOrEmpty(str) ? null : GUI.skin.FindStyle(str);
            return found ?? new GUIStyle { name = str ?? "" };
        }

        /// <summary>A fresh empty style on every read.</summary>
        public static GUIStyle none => new GUIStyle { name = "none" };

        private float CharSize => fontSize > 0 ? fontSize : 13;
        private float CharWidth => CharSize * 0.5f;

        public float lineHeight => fontSize > 0 ? fontSize * 1.2f : 16f;

        private static string[] Lines(string text) => (text ?? "").Replace("\r\n", "\n").Split('\n');

        public Vector2 CalcSize(GUIContent content)
        {
            string text = content?.text ?? "";
            float w = 0f, h = lineHeight;
            if (text.Length > 0)
            {
                string[] lines = Lines(text);
                int maxChars = 0;
                foreach (string l in lines) if (l.Length > maxChars) maxChars = l.Length;
                w = maxChars * CharWidth;
                h = lines.Length * lineHeight;
            }
            if (fixedWidth > 0f) w = fixedWidth;
            if (fixedHeight > 0f) h = fixedHeight;
            return new Vector2(w, h);
        }

        /// <summary>Lines after wrapping to <paramref name="width"/> (when wordWrap) times lineHeight.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0f) return fixedHeight;
            int lineCount = 0;
            foreach (string line in Lines(content?.text))
                lineCount += wordWrap ? WrappedLineCount(line, width) : 1;
            return lineCount * lineHeight;
        }

        private int WrappedLineCount(string line, float availWidth)
        {
            int perLine = Math.Max(1, (int)Math.Floor(availWidth / CharWidth));
            if (line.Length <= perLine) return 1;
            int lines = 1, used = 0;
            foreach (string word in line.Split(' '))
            {
                int len = word.Length;
                int need = used == 0 ? len : used + 1 + len;
                if (need <= perLine) { used = need; continue; }
                if (used > 0) { lines++; used = 0; }
                while (len > perLine) { lines++; len -= perLine; }
                used = len;
            }
            return lines;
        }

        public override string ToString() => "GUIStyle '" + name + "'";
    }

    public sealed class GUISettings
    {
        public Color cursorColor { get; set; } = Color.white;
        public float cursorFlashSpeed { get; set; } = -1f;
        public Color selectionColor { get; set; } = new Color(0.5f, 0.5f, 1f, 1f);
    }

    /// <summary>A skin: the built-in style slots (never null), custom styles and settings. Object.Instantiate gives a shallow copy.</summary>
    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
        public GUIStyle verticalSlider { get; set; } = new GUIStyle { name = "verticalslider" };
        public GUIStyle verticalSliderThumb { get; set; } = new GUIStyle { name = "verticalsliderthumb" };
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
        public GUIStyle horizontalScrollbarLeftButton { get; set; } = new GUIStyle { name = "horizontalscrollbarleftbutton" };
        public GUIStyle horizontalScrollbarRightButton { get; set; } = new GUIStyle { name = "horizontalscrollbarrightbutton" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
        public GUIStyle verticalScrollbarUpButton { get; set; } = new GUIStyle { name = "verticalscrollbarupbutton" };
        public GUIStyle verticalScrollbarDownButton { get; set; } = new GUIStyle { name = "verticalscrollbardownbutton" };
        public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };

        public GUIStyle[] customStyles { get => _customStyles; set => _customStyles = value ?? new GUIStyle[0]; }
        private GUIStyle[] _customStyles = new GUIStyle[0];

        public GUISettings settings { get; } = new GUISettings();

        private IEnumerable<GUIStyle> AllStyles()
        {
            yield return box; yield return label; yield return textField; yield return textArea; yield return button;
            yield return toggle; yield return window; yield return horizontalSlider; yield return horizontalSliderThumb;
            yield return verticalSlider; yield return verticalSliderThumb; yield return horizontalScrollbar;
            yield return horizontalScrollbarThumb; yield return horizontalScrollbarLeftButton; yield return horizontalScrollbarRightButton;
            yield return verticalScrollbar; yield return verticalScrollbarThumb; yield return verticalScrollbarUpButton;
            yield return verticalScrollbarDownButton; yield return scrollView;
            foreach (GUIStyle s in _customStyles) yield return s;
        }

        /// <summary>Case-insensitive search of the built-in slots, then customStyles; null when missing.</summary>
        public GUIStyle FindStyle(string styleName)
        {
            if (styleName == null) return null;
            foreach (GUIStyle s in AllStyles())
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }

        /// <summary>FindStyle; when missing, logs a warning and returns a new empty style.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s != null) return s;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return GUIStyle.none;
        }
    }

    /// <summary>A fixed width or height (values below 0 are unset); MinHeight gives a height of at least its value.</summary>
    public sealed class GUILayoutOption
    {
        internal float width = -1f, height = -1f, minHeight = -1f;
    }

    /// <summary>
    /// Static GUI. Buttons, toggles, horizontal sliders and the layout text fields answer the simulated mouse and keyboard (Input);
    /// other controls return "no input".
    /// Scroll views move their content by position - scrollPosition; GUI.Window calls its window function once, synchronously,
    /// with the content placed relative to the window's rect, and returns the rect unchanged.
    /// </summary>
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static GUISkin s_Skin;
        private static GUISkin s_DefaultSkin;

        /// <summary>Assigning null restores the default skin (created once).</summary>
        public static GUISkin skin
        {
            get => s_Skin ?? (s_Skin = DefaultSkin);
            set => s_Skin = value ?? DefaultSkin;
        }

        private static GUISkin DefaultSkin
        {
            get
            {
                if (s_DefaultSkin == null)
                {
                    s_DefaultSkin = ScriptableObject.CreateInstance<GUISkin>();
                    s_DefaultSkin.name = "GameSkin";
                }
                return s_DefaultSkin;
            }
        }

        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        // ---- draw log ----
        private static string Quote(string text) => "\"" + (text ?? "").Replace("\n", "\\n").Replace("\r", "\\r") + "\"";

        private static string TexName(Texture t) => t == null ? "<none>" : (t.name ?? "");

        /// <summary>One draw-log line; the rect is placed on the screen through the open scroll views or window and GUI.matrix;
        /// " alpha:A" ends it when the alpha (GUI.color's when not given) is not opaque.</summary>
        internal static void Log(string kind, Rect r, string what, float? alpha = null)
        {
            if (!EngineHost.DrawLog) return;
            float a = alpha ?? color.a;
            Console.Out.WriteLine("[draw] " + kind + " " + OnScreen(r).ToString() + " " + what + (a < 1f ? " alpha:" + a.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : ""));
        }

        internal static string TextureName(Texture t) => TexName(t);

        // ---- the origin of the content of the open scroll views and window, innermost on top ----
        private static readonly Stack<Vector2> s_Origins = new Stack<Vector2>();
        private static Vector2 Origin => s_Origins.Count > 0 ? s_Origins.Peek() : Vector2.zero;

        /// <summary>The engine starts every OnGUI call with the identity matrix, no open scroll view and an empty layout.</summary>
        internal static void BeginOnGUI()
        {
            matrix = Matrix4x4.identity;
            s_Origins.Clear();
            GUILayout.Clear();
        }

        /// <summary>The rect with its top-left corner placed on the screen through the content origin and GUI.matrix.</summary>
        private static Rect OnScreen(Rect r)
        {
            Vector3 topLeft = matrix.MultiplyPoint3x4(new Vector3(Origin.x + r.x, Origin.y + r.y, 0f));
            return new Rect(topLeft.x, topLeft.y, r.width, r.height);
        }

        // ---- input (Input/InputReplay): the rect is placed on the screen through GUI.matrix, as in the draw log ----
        private static bool Over(Rect r, Vector2 mouse) => OnScreen(r).Contains(mouse);

        /// <summary>A left-button release over the rect (the event is used).</summary>
        private static bool Clicked(Rect r)
        {
            Event e = Event.current;
            if (e == null || e.type != EventType.MouseUp || e.button != 0 || !Over(r, e.mousePosition)) return false;
            e.Use();
            return true;
        }

        /// <summary>The left button is held with the mouse over the rect.</summary>
        private static bool Held(Rect r) => Input.GetMouseButton(0) && Over(r, Input.GuiMousePosition);

        private static bool Toggled(Rect r, bool value, string what)
        {
            Log("Toggle", r, what + (value ? " on" : " off"));
            return Clicked(r) ? !value : value;
        }

        /// <summary>While the left button is held over the slider, the value under the mouse.</summary>
        private static float Slider(Rect r, float value, float left, float right)
        {
            if (Held(r))
                value = left + (right - left) * Mathf.Clamp01((Input.GuiMousePosition.x - OnScreen(r).x) / Math.Max(1f, r.width));
            Log("Slider", r, value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            return value;
        }

        // ---- Label ----
        public static void Label(Rect position, string text) => Log("Label", position, Quote(text));
        public static void Label(Rect position, string text, GUIStyle style) => Log("Label", position, Quote(text));
        public static void Label(Rect position, GUIContent content, GUIStyle style) => Log("Label", position, Quote(content?.text));
        public static void Label(Rect position, Texture image, GUIStyle style) => Log("Label", position, TexName(image));

        // ---- DrawTexture ----
        public static void DrawTexture(Rect position, Texture image) => Log("DrawTexture", position, TexName(image));
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => Log("DrawTexture", position, TexName(image));
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) => Log("DrawTexture", position, TexName(image));
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) => Log("DrawTexture", position, TexName(image));

        // ---- Button / RepeatButton: clicked by a left-button release over it / while held over it ----
        public static bool Button(Rect position, string text) { Log("Button", position, Quote(text)); return Clicked(position); }
        public static bool Button(Rect position, string text, GUIStyle style) { Log("Button", position, Quote(text)); return Clicked(position); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { Log("Button", position, ButtonFace(content, style)); return Clicked(position); }

        public static bool RepeatButton(Rect position, GUIContent content, GUIStyle style) { Log("RepeatButton", position, ButtonFace(content, style)); return Held(position); }

        /// <summary>The text, or the style's background when the text is empty.</summary>
        private static string ButtonFace(GUIContent content, GUIStyle style) => string.IsNullOrEmpty(content?.text) && style?.normal.background != null ? TexName(style.normal.background) : Quote(content?.text);

        // ---- Toggle: flipped by a click ----
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Toggled(position, value, Quote(text));
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) => Toggled(position, value, Quote(content?.text));

        // ---- Slider: the value under the held mouse ----
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) => Slider(position, value, leftValue, rightValue);

        // ---- Text input: text unchanged ----
        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) => text;
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) => password;

        // ---- Layout text input: typed into the field clicked last ----

        /// <summary>The screen place (top-left corner) of the layout text field or area clicked last; it has the keyboard
        /// until a click falls anywhere else.</summary>
        private static Vector2? s_KeyboardField;

        /// <summary>A layout text field or area: drawn with its text; when it has the keyboard, each typed character is added
        /// and Backspace removes the last one. Returns the new text.</summary>
        internal static string TextInput(string kind, Rect position, string text)
        {
            text = text ?? "";
            Rect screen = OnScreen(position);
            var place = new Vector2(screen.x, screen.y);
            Event e = Event.current;
            if (e != null && e.rawType == EventType.MouseUp && e.button == 0)
            {
                if (e.type == EventType.MouseUp && Over(position, e.mousePosition)) { s_KeyboardField = place; e.Use(); }
                else if (s_KeyboardField == place) s_KeyboardField = null;
            }
            else if (e != null && e.type == EventType.KeyDown && s_KeyboardField == place)
            {
                if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); e.Use(); }
                else if (e.character != '\0' && !char.IsControl(e.character)) { text += e.character; e.Use(); }
            }
            Log(kind, position, Quote(text));
            return text;
        }

        // ---- Scroll views: the content is drawn and hit-tested at position - scrollPosition ----
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => BeginScrollView(position, scrollPosition, viewRect, false, false, null, null);
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) => BeginScrollView(position, scrollPosition, viewRect, false, false, horizontalScrollbar, verticalScrollbar);
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar)
        {
            s_Origins.Push(new Vector2(Origin.x + position.x - scrollPosition.x, Origin.y + position.y - scrollPosition.y));
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (s_Origins.Count > 0) s_Origins.Pop();
        }

        // ---- Windows: the function is called once, its content placed relative to the window's rect (a window is not inside
        // the scroll views or layout open around it); the rect comes back unchanged ----
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Vector2[] origins = s_Origins.ToArray();
            s_Origins.Clear();
            s_Origins.Push(new Vector2(clientRect.x, clientRect.y));
            GUILayout.InWindow(clientRect.width, () => func?.Invoke(id));
            s_Origins.Clear();
            for (int i = origins.Length - 1; i >= 0; i--) s_Origins.Push(origins[i]);
            return clientRect;
        }
        public static void FocusWindow(int windowID) { }
        public static void BringWindowToFront(int windowID) { }

        // ---- Focus ----
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { }
    }

    /// <summary>
    /// Automatic layout in its plainest form: controls are stacked in the area, window, vertical or horizontal group (the screen
    /// when none is open), one line of their style high and the width of the group; in a horizontal group, or a vertical group
    /// inside one, as wide as their text (at least as wide as high). GUILayout.Width/Height/MinHeight set those sizes. A group
    /// takes the room of what it holds, a scroll view only that of its Height (its content is moved by the scroll position);
    /// FlexibleSpace takes none. The controls are drawn, logged and clicked as the GUI controls at their rects.
    /// </summary>
    public static class GUILayout
    {
        /// <summary>A group's top-left corner, width (below 0: as wide as what it holds) and direction; next is where its next
        /// control goes (x in a horizontal group, y in a vertical one), extent the size across (the highest control's height in a
        /// horizontal group, the widest control's width in a vertical one).</summary>
        private sealed class Group
        {
            public float x, y, width, next, extent;
            public bool horizontal, scrollView;
            public GUILayoutOption[] options;
        }

        private static readonly Stack<Group> s_Groups = new Stack<Group>();

        internal static void Clear() => s_Groups.Clear();

        /// <summary>Lays the window's content out in a group of its own, as wide as the window.</summary>
        internal static void InWindow(float width, Action content)
        {
            Group[] outer = s_Groups.ToArray();
            s_Groups.Clear();
            s_Groups.Push(new Group { width = width });
            content();
            s_Groups.Clear();
            for (int i = outer.Length - 1; i >= 0; i--) s_Groups.Push(outer[i]);
        }

        private static Group Current
        {
            get
            {
                if (s_Groups.Count == 0) s_Groups.Push(new Group { width = Screen.width });
                return s_Groups.Peek();
            }
        }

        /// <summary>The last option's value that is set, or -1.</summary>
        private static float Option(GUILayoutOption[] options, Func<GUILayoutOption, float> value)
        {
            float found = -1f;
            foreach (GUILayoutOption o in options ?? new GUILayoutOption[0]) if (value(o) >= 0f) found = value(o);
            return found;
        }

        /// <summary>The next control's rect in the current group.</summary>
        private static Rect Next(string text, GUIStyle style, GUILayoutOption[] options)
        {
            Group g = Current;
            float w = Option(options, o => o.width), h = Option(options, o => o.height);
            if (h < 0f) h = Math.Max(style.lineHeight, Option(options, o => o.minHeight));
            if (w < 0f) w = g.horizontal || g.width < 0f ? Math.Max(style.CalcSize(new GUIContent(text)).x, h) : g.width;
            Rect r = g.horizontal ? new Rect(g.x + g.next, g.y, w, h) : new Rect(g.x, g.y + g.next, w, h);
            g.next += g.horizontal ? w : h;
            g.extent = Math.Max(g.extent, g.horizontal ? h : w);
            return r;
        }

        /// <summary>Opens a group where the current group's next control would go; a scroll view's content is moved by -scroll.</summary>
        private static void Begin(bool horizontal, GUILayoutOption[] options, bool scrollView = false, Vector2 scroll = default(Vector2))
        {
            Group parent = Current;
            float w = Option(options, o => o.width);
            if (w < 0f) w = parent.horizontal ? -1f : parent.width;
            float x = parent.horizontal ? parent.x + parent.next : parent.x, y = parent.horizontal ? parent.y : parent.y + parent.next;
            s_Groups.Push(new Group { x = x - scroll.x, y = y - scroll.y, width = w, horizontal = horizontal, scrollView = scrollView, options = options });
        }

        /// <summary>Closes a group; the group it was in moves on by its size.</summary>
        private static void End()
        {
            if (s_Groups.Count < 2) return;
            Group g = s_Groups.Pop();
            float w = g.horizontal ? Option(g.options, o => o.width) : g.width, h = Option(g.options, o => o.height);
            if (w < 0f) w = g.horizontal ? g.next : g.extent;
            if (h < 0f) h = Math.Max(g.scrollView ? 0f : g.horizontal ? g.extent : g.next, Option(g.options, o => o.minHeight));
            Group parent = s_Groups.Peek();
            parent.next += parent.horizontal ? w : h;
            if (parent.horizontal) parent.extent = Math.Max(parent.extent, h);
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption { width = width };
        public static GUILayoutOption Height(float height) => new GUILayoutOption { height = height };
        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption { minHeight = minHeight };

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => GUI.Window(id, screenRect, func, text);

        public static void BeginArea(Rect screenRect) => s_Groups.Push(new Group { x = screenRect.x, y = screenRect.y, width = screenRect.width });
        public static void BeginArea(Rect screenRect, Texture image) => BeginArea(screenRect);
        public static void EndArea()
        {
            if (s_Groups.Count > 0) s_Groups.Pop();
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) => Begin(true, options);
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => Begin(true, options);
        public static void EndHorizontal() => End();
        public static void BeginVertical(params GUILayoutOption[] options) => Begin(false, options);
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => Begin(false, options);
        public static void EndVertical() => End();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            Begin(false, options, true, scrollPosition);
            return scrollPosition;
        }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) => BeginScrollView(scrollPosition, options);
        public static void EndScrollView() => End();

        public static void Space(float pixels) => Current.next += pixels;
        public static void FlexibleSpace() { }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.Label(Next(text, GUI.skin.label, options), text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Label(Next(text, style, options), text, style);

        public static void Box(string text, params GUILayoutOption[] options) => Next(text, GUI.skin.box, options);

        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Button(Next(text, GUI.skin.button, options), text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Button(Next(text, style, options), new GUIContent(text), style);

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Toggle(Next(text, GUI.skin.toggle, options), value, text, GUI.skin.toggle);

        public static string TextField(string text, params GUILayoutOption[] options) => GUI.TextInput("TextField", Next(text, GUI.skin.textField, options), text);

        /// <summary>As high as its lines unless an option sets the height.</summary>
        public static string TextArea(string text, params GUILayoutOption[] options) =>
            GUI.TextInput("TextArea", Next(text, GUI.skin.textArea, WithFirst(MinHeight(GUI.skin.textArea.CalcSize(new GUIContent(text)).y), options)), text);

        private static GUILayoutOption[] WithFirst(GUILayoutOption first, GUILayoutOption[] options)
        {
            var all = new List<GUILayoutOption> { first };
            if (options != null) all.AddRange(options);
            return all.ToArray();
        }
    }

    public static class GUIUtility
    {
        public static int keyboardControl { get; set; }

        private static readonly Dictionary<KeyValuePair<Type, int>, object> s_StateObjects = new Dictionary<KeyValuePair<Type, int>, object>();

        /// <summary>One instance per (type, control id), created on first request.</summary>
        public static object GetStateObject(Type t, int controlID)
        {
            var key = new KeyValuePair<Type, int>(t, controlID);
            if (!s_StateObjects.TryGetValue(key, out object o))
            {
                o = Activator.CreateInstance(t);
                s_StateObjects[key] = o;
            }
            return o;
        }

        /// <summary>GUI.matrix = T(pivot) * Rz(angle) * T(-pivot) * GUI.matrix.</summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
            GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }

    /// <summary>Text editing state of a text control; the stand-in keeps none.</summary>
    public class TextEditor
    {
        public void MoveCursorToPosition(Vector2 cursorPosition) { }
    }
}
