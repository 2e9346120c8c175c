// Stand-in for Unity's text support (engine host, not rebuilt): Font and TextGenerator/TextGenerationSettings as a
// plain monospaced layout (a wide (CJK) character is fontSize wide, any other half that; a line is fontSize high;
// lines wrap at the extents' width and are cut at their height when those are set; rich-text tags take no room),
// plus the immediate-mode GUI/GUILayout/GUIUtility and Gizmos members the project calls (they draw nothing).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine
{
    public sealed class Font : Object
    {
        /// <summary>Raised when a dynamic font's glyph texture is rebuilt; nothing is rendered here, so never.</summary>
        public static event Action<Font> textureRebuilt;
    }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public Vector2 generationExtents;
    }

    public sealed class TextGenerator
    {
        static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");

        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        public IList<UIVertex> verts { get { return m_Verts; } }
        public int vertexCount { get { return m_Verts.Count; } }
        public int characterCount { get; private set; }
        public int characterCountVisible { get; private set; }

        static float CharWidth(char c, int fontSize) { return c >= 0x2E80 ? fontSize : fontSize * 0.5f; }

        // Lays out the visible characters: each one's line and x, and each line's width.
        static List<float> Layout(string text, TextGenerationSettings s, bool wrap, out string visible, List<Vector2> placed)
        {
            visible = s_Tags.Replace(text ?? "", "");
            wrap = wrap && s.generationExtents.x > 0f;
            var lines = new List<float> { 0f };
            foreach (char c in visible)
            {
                if (c == '\n') { lines.Add(0f); if (placed != null) placed.Add(new Vector2(-1f, lines.Count - 1)); continue; }
                float w = CharWidth(c, s.fontSize);
                if (wrap && lines[lines.Count - 1] > 0f && lines[lines.Count - 1] + w > s.generationExtents.x) lines.Add(0f);
                if (placed != null) placed.Add(new Vector2(lines[lines.Count - 1], lines.Count - 1));
                lines[lines.Count - 1] += w;
            }
            return lines;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            string v;
            float max = 0f;
            foreach (var w in Layout(str, settings, false, out v, null)) max = Mathf.Max(max, w);
            return max;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            string v;
            return Layout(str, settings, true, out v, null).Count * settings.fontSize;
        }

        /// <summary>One quad of 4 vertices for each visible character on the lines that fit the extents' height.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            string visible;
            var placed = new List<Vector2>();
            var lines = Layout(str, settings, true, out visible, placed);
            characterCount = visible.Length;
            float lh = settings.fontSize;
            int fit = lines.Count;
            if (settings.generationExtents.y > 0f && lh > 0f) fit = Mathf.Min(fit, (int)(settings.generationExtents.y / lh + 0.001f));
            int count = 0;
            for (int i = 0; i < visible.Length; i++)
            {
                int line = (int)placed[i].y;
                if (line >= fit) break;
                count++;
                if (placed[i].x < 0f) continue;
                float x = placed[i].x, w = CharWidth(visible[i], settings.fontSize);
                for (int k = 0; k < 4; k++)
                    m_Verts.Add(new UIVertex { color = settings.color, position = new Vector3(x + (k == 1 || k == 2 ? w : 0f), -line * lh - (k < 2 ? 0f : lh), 0f) });
            }
            characterCountVisible = count;
            return true;
        }
    }

    public class GUIContent
    {
        internal readonly string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyle
    {
        /// <summary>The size of the text at the default 12-point font.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            var s = new TextGenerationSettings { fontSize = 12 };
            var g = new TextGenerator();
            return new Vector2(g.GetPreferredWidth(content.text, s), g.GetPreferredHeight(content.text, s));
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    /// <summary>Immediate-mode GUI: no input device, so buttons are never pressed; nothing is drawn.</summary>
    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
    }

    public static class GUIUtility
    {
        /// <summary>The clipboard, kept in memory.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
