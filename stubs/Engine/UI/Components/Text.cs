// Stand-in for the game engine's UnityEngine.UI.Text: holds the string and its font settings, and
// measures it with the stand-in Font's plain metrics for the layout system. Nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font = Font.defaultFont;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value; }
        }

        // Width of the longest line, unwrapped.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in Lines())
                {
                    widest = Math.Max(widest, LineWidth(line));
                }
                return widest;
            }
        }

        // Height of all lines, wrapped at the rect's width when wrapping is on.
        public float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                int lineCount = 0;
                foreach (string line in Lines())
                {
                    float w = LineWidth(line);
                    if (m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && w > width)
                    {
                        // This counts width divided by rect width, rounded up (a 250-wide line in
                        // a 100-wide rect gives 3), without keeping words whole as Unity's text
                        // generator does.
                        lineCount += (int)Math.Ceiling(w / width);
                    }
                    else
                    {
                        lineCount += 1;
                    }
                }
                return lineCount * Font.LineHeight(m_FontSize) * m_LineSpacing;
            }
        }

        string[] Lines()
        {
            return m_Text.Split('\n');
        }

        float LineWidth(string line)
        {
            float width = 0f;
            foreach (char c in line)
            {
                // Rich-text tags such as <b> are measured as characters; Unity's Text strips them
                // by default.
                width += Font.Advance(c, m_FontSize);
            }
            return width;
        }
    }
}
