// Stand-in for the Unity engine's UI text (UnityEngine.UI.Text, UnityEngine.TextGenerator,
// TextGenerationSettings, TextAnchor): Text holds its string and settings. Nothing is drawn; the
// preferred size and line count are rough estimates (one character is fontSize wide).
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public int fontSize;
    }

    public class TextGenerator
    {
        public int lineCount { get; private set; }

        public bool Populate(string str, TextGenerationSettings settings)
        {
            lineCount = CountLines(str ?? string.Empty, settings.generationExtents.x, settings.fontSize);
            // Always true in this stub; Unity's Populate returns false when generation fails.
            return true;
        }

        // Each paragraph wraps at width / fontSize characters; width 0 means no wrapping.
        internal static int CountLines(string str, float width, int fontSize)
        {
            int perLine = fontSize > 0 && width > 0 ? Math.Max(1, (int)(width / fontSize)) : int.MaxValue;
            int lines = 0;
            foreach (string line in str.Split('\n'))
                lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
            return lines;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                    longest = Math.Max(longest, line.Length);
                return longest * fontSize;
            }
        }

        public float preferredHeight
        {
            get { return TextGenerator.CountLines(m_Text, 0f, fontSize) * fontSize * lineSpacing; }
        }

        /// <summary>
        /// Only the extents and fontSize are set in this stub, while Unity also fills in the font,
        /// alignment, line spacing and the other settings of the Text.
        /// </summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            TextGenerationSettings settings = new TextGenerationSettings();
            settings.generationExtents = extents;
            settings.fontSize = fontSize;
            return settings;
        }
    }
}
