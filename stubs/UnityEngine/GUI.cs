// Stand-in for the engine's immediate-mode GUI: written from the game's calls; nothing is drawn or
// clicked, sizes are plain estimates from text length and font size.
namespace UnityEngine
{
    public enum EventType { mouseDown = 0, mouseUp = 1, Layout = 8 }
    public enum FocusType { Native, Keyboard, Passive }

    public class GUIContent
    {
        public GUIContent() { text = ""; }
        public GUIContent(string text) { this.text = text; }
        public string text { get; set; }
    }

    public class GUIStyle
    {
        const int DefaultFontSize = 13;

        public GUIStyle() { name = ""; }
        public string name { get; set; }
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }

        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }

        int Size { get { return fontSize > 0 ? fontSize : DefaultFontSize; } }
        internal float LineHeight() { return Mathf.Ceil(Size * 1.2f); }

        // Wide (CJK) characters count a full em, others about half of one; lines are split on '\n'.
        public Vector2 CalcSize(GUIContent content)
        {
            string s = content != null && content.text != null ? content.text : "";
            float narrow = Size * (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic ? 0.6f : 0.55f);
            float widest = 0f, w = 0f;
            int lines = 1;
            foreach (char c in s)
            {
                if (c == '\n') { lines++; w = 0f; continue; }
                w += c >= '\u2E80' ? Size : narrow;
                widest = Mathf.Max(widest, w);
            }
            return new Vector2(Mathf.Ceil(widest), LineHeight() * lines);
        }

        // Styles here do not wrap words, so the width does not matter.
        public float CalcHeight(GUIContent content, float width) { return CalcSize(content).y; }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }

        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Box(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style) { return selected; }
    }

    public static class GUIUtility
    {
        static int s_NextId;
        public static int hotControl { get; set; }
        public static int GetControlID(int hint, FocusType focus) { return ++s_NextId; }
    }

    // There is no input to the GUI: the current event is always a layout pass.
    public class Event
    {
        static readonly Event s_Current = new Event();
        public static Event current { get { return s_Current; } }
        public EventType type { get { return EventType.Layout; } }
        public Vector2 mousePosition { get { return Vector2.zero; } }
        public EventType GetTypeForControl(int controlID) { return type; }
    }

    public class GUIElement : Behaviour { }

    public class GUIText : GUIElement
    {
        public string text { get; set; } = "";
    }
}
