// Stand-in for the game engine's Font, CharacterInfo, FontStyle, TextAnchor and HorizontalWrapMode. The font has
// plain metrics: a wide (CJK, full-width) character advances one font size, any other half of it.
using System;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum HorizontalWrapMode
    {
        Wrap,
        Overflow
    }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance;
        public int glyphWidth;
        public int glyphHeight;
    }

    public class Font : Object
    {
        static Font s_Default;

        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        // The built-in font the engine gives a new Text.
        internal static Font defaultFont
        {
            get
            {
                if (s_Default == null)
                {
                    s_Default = new Font("Arial");
                }
                return s_Default;
            }
        }

        public int fontSize { get; set; } = 14;

        /// <summary>
        /// Does nothing in this stub; in Unity it adds the requested glyphs to the font texture,
        /// and GetCharacterInfo depends on that call.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            int s = size > 0 ? size : fontSize;
            int advance = (int)Math.Round(Advance(ch, s));
            info = new CharacterInfo
            {
                index = ch,
                size = size,
                style = style,
                advance = advance,
                glyphWidth = advance,
                glyphHeight = s
            };
            // Always true here, with metrics worked out from Advance. Unity returns false for a
            // character that has not been requested into the font texture.
            return true;
        }

        internal static float Advance(char ch, int size)
        {
            return IsWide(ch) ? size : size * 0.5f;
        }

        internal static float LineHeight(int size)
        {
            return size * 1.15f;
        }

        static bool IsWide(char ch)
        {
            return (ch >= 0x1100 && ch <= 0x115F) || (ch >= 0x2E80 && ch <= 0xA4CF)
                || (ch >= 0xAC00 && ch <= 0xD7A3) || (ch >= 0xF900 && ch <= 0xFAFF)
                || (ch >= 0xFE30 && ch <= 0xFE4F) || (ch >= 0xFF00 && ch <= 0xFF60)
                || (ch >= 0xFFE0 && ch <= 0xFFE6);
        }
    }
}
