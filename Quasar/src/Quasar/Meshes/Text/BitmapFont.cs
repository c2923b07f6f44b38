/*
 * Reads a BMFont text description line by line into shared line metrics and a glyph table by
 * character, and keeps the path of its page image. The page texture is read from disk on first
 * access, and again whenever the engine's graphics device is not the one it was made on.
 * MeasureString works from the glyph advances alone.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;

namespace Quasar.Meshes.Text
{
    /// <summary>
    /// A font made of glyphs on a texture, read from a BMFont text file (.fnt) and its page.
    /// </summary>
    public class BitmapFont
    {
        #region Definitions

        /// <summary>
        /// Holds the glyph's position and size on the page in pixels, its draw offset from the pen,
        /// and how far the pen moves after it.
        /// </summary>
        public struct Glyph
        {
            public int X, Y, Width, Height, XOffset, YOffset, XAdvance;
        }

        public struct Info
        {
            public int LineHeight;
            public int Base;
            public int TextureWidth;
            public int TextureHeight;
        }

        #endregion

        #region Fields

        private Dictionary<char, Glyph> charInfo = new Dictionary<char, Glyph>();
        private Info fontInfo;
        private string pageFile;
        private Texture2D texture;

        #endregion

        #region Properties

        public Dictionary<char, Glyph> CharInfo { get { return charInfo; } }

        public Info FontInfo { get { return fontInfo; } }

        /// <summary>
        /// The page of glyphs, loaded when first drawn.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                // Reloads when there is no texture yet or when it belongs to a device other than
                // Engine.Device.
                if (texture == null || texture.GraphicsDevice != Engine.Device)
                {
                    using (Stream stream = File.OpenRead(pageFile))
                    {
                        texture = Texture2D.FromStream(Engine.Device, stream);
                    }
                }
                return texture;
            }
        }

        #endregion

        public BitmapFont(string fntFile)
        {
            foreach (string line in File.ReadAllLines(fntFile))
            {
                Dictionary<string, string> values = ParseLine(line);
                // Lines are told apart by their first word; any line not starting with common,
                // page or char is skipped.
                if (line.StartsWith("common "))
                {
                    fontInfo.LineHeight = Int(values, "lineHeight");
                    fontInfo.Base = Int(values, "base");
                    fontInfo.TextureWidth = Int(values, "scaleW");
                    fontInfo.TextureHeight = Int(values, "scaleH");
                }
                else if (line.StartsWith("page "))
                {
                    // The page file is resolved next to the .fnt file; a later page line replaces
                    // an earlier one.
                    pageFile = Path.Combine(Path.GetDirectoryName(fntFile), values["file"]);
                }
                else if (line.StartsWith("char "))
                {
                    Glyph glyph = new Glyph();
                    glyph.X = Int(values, "x");
                    glyph.Y = Int(values, "y");
                    glyph.Width = Int(values, "width");
                    glyph.Height = Int(values, "height");
                    glyph.XOffset = Int(values, "xoffset");
                    glyph.YOffset = Int(values, "yoffset");
                    glyph.XAdvance = Int(values, "xadvance");
                    // The id is cast to char, so a repeated id keeps its last glyph.
                    charInfo[(char)Int(values, "id")] = glyph;
                }
            }
        }

        private static Dictionary<string, string> ParseLine(string line)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            // Splits on single spaces and keeps only key=value parts with a non-empty key,
            // trimming surrounding quotes from the value; a key given twice keeps its last value.
            foreach (string part in line.Split(' '))
            {
                int equals = part.IndexOf('=');
                if (equals > 0)
                    values[part.Substring(0, equals)] = part.Substring(equals + 1).Trim('"');
            }
            return values;
        }

        private static int Int(Dictionary<string, string> values, string key)
        {
            // Throws when the key is absent or not an integer.
            return int.Parse(values[key], CultureInfo.InvariantCulture);
        }

        #region Measuring

        /// <summary>
        /// The width of the text's longest line, in pixels; glyphs the font lacks take no room.
        /// </summary>
        public int MeasureString(string text)
        {
            int width = 0, line = 0;
            foreach (char c in text)
            {
                if (c == '\n')
                {
                    line = 0;
                    continue;
                }
                Glyph glyph;
                // The pen advances only for characters in the table, and the widest line seen so
                // far is kept, so "ab\nc" gives the larger of a+b and c.
                if (charInfo.TryGetValue(c, out glyph))
                    line += glyph.XAdvance;
                if (line > width)
                    width = line;
            }
            return width;
        }

        public int MeasureString(StringBuilder text)
        {
            return MeasureString(text.ToString());
        }

        #endregion
    }
}
