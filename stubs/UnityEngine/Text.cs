// Stand-in for the engine's 3D text and fonts: written from the game's calls; values are kept, and the
// text's size is a plain estimate (GUIStyle.CalcSize) so that size-fitting code reads sensible bounds.
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Font : Object { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; }

        // Box of the text in the object's own space: GUI pixels scaled by 0.1 per character-size unit,
        // placed around the origin by the anchor.
        internal Bounds LocalBounds()
        {
            GUIStyle style = new GUIStyle { font = font, fontSize = fontSize, fontStyle = fontStyle };
            string[] lines = (text ?? "").Split('\n');
            float w = 0f;
            foreach (string line in lines) w = Mathf.Max(w, style.CalcSize(new GUIContent(line)).x);
            float h = style.LineHeight() * (1f + (lines.Length - 1) * lineSpacing);
            w *= 0.1f * characterSize;
            h *= 0.1f * characterSize;
            int a = (int)anchor;
            float cx = (a % 3 == 0) ? w * 0.5f : (a % 3 == 1) ? 0f : -w * 0.5f;
            float cy = (a / 3 == 0) ? -h * 0.5f : (a / 3 == 1) ? 0f : h * 0.5f;
            return new Bounds(new Vector3(cx, cy, 0f), new Vector3(w, h, 0f));
        }
    }
}
