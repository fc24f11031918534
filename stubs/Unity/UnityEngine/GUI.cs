// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): OnGUI runs each frame; what
// it draws is kept as text for the player's `screen`, and `click TEXT` on a button makes that GUI.Button
// or GUILayout.Button return true once in the next OnGUI.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class GUI
    {
        internal static readonly List<(string text, bool button, int depth)> shown = new();
        internal static string pendingClick;
        internal static int depth;

        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static GUISkin skin { get; } = new();

        internal static void Show(string text) { if (!string.IsNullOrEmpty(text)) shown.Add((text, false, depth)); }

        internal static bool Press(string text)
        {
            shown.Add((text, true, depth));
            if (pendingClick != text) return false;
            pendingClick = null;
            return true;
        }

        public static void Box(Rect position, string text, GUIStyle style = null) => Show(text);
        public static void Label(Rect position, string text, GUIStyle style = null) => Show(text);
        public static bool Button(Rect position, string text, GUIStyle style = null) => Press(text);
    }

    public static partial class GUILayout
    {
        public static void BeginArea(Rect screenRect) => GUI.depth++;
        public static void EndArea() => GUI.depth--;
        /// <summary>
        /// The scroll position always comes back unchanged, because no input moves it. Unity
        /// returns the position after the user has scrolled.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { GUI.depth++; return scrollPosition; }
        public static void EndScrollView() => GUI.depth--;
        public static void Label(string text, params GUILayoutOption[] options) => GUI.Show(text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Show(text);
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Press(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Press(text);
        public static GUILayoutOption ExpandHeight(bool expand) => new();
    }

    public sealed partial class GUILayoutOption { }

    public sealed partial class GUISkin
    {
        public GUIStyle box { get; } = new();
        public GUIStyle label { get; } = new();
        public GUIStyle button { get; } = new();
    }

    public partial class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// Only alignment, wordWrap and the normal background are copied. Unity's copy constructor
        /// takes every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other) { alignment = other.alignment; wordWrap = other.wordWrap; normal.background = other.normal.background; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyleState normal { get; } = new();
    }

    public partial class GUIStyleState
    {
        public Texture2D background { get; set; }
    }
}
