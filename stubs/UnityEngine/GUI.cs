// Stand-in of the Unity engine (immediate-mode GUI). Written from what src/ calls; not Unity's code.
// Nothing is drawn: labels and boxes are dropped, a button answers a left mouse down inside its rect
// from Event.current. The host sets Event.current before it runs a GUI pass.
namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, Repaint, Used }

    public enum KeyCode
    {
        None, Backspace, Return,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public class Event
    {
        public static Event current { get; set; }

        public EventType type;
        public int button;
        public Vector2 mousePosition;
        public Vector2 delta;
        public KeyCode keyCode;
        public char character;

        public void Use() { type = EventType.Used; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
        public bool richText;
        public FontStyle fontStyle;
        public int fontSize;
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text) { this.text = text; }
    }

    public static class GUI
    {
        public static bool changed;

        public static bool Button(Rect position, string text) { return Button(position, text, null); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Event e = Event.current;
            if (e == null || e.type != EventType.MouseDown || e.button != 0 || !position.Contains(e.mousePosition))
                return false;
            e.Use();
            return true;
        }

        public static void Label(Rect position, string text, GUIStyle style) { }

        public static void Box(Rect position, string text, GUIStyle style) { }
    }
}
