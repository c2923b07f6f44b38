/*
 * Draws text with no wrapping, splitting it only at newlines; each line sits one font line height
 * below the previous one, and all are aligned on the same X. DrawLine is shared with TextBoxMesh
 * and only adds glyph quads to the renderer, so callers flush afterwards with the font's page
 * texture.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Render;

namespace Quasar.Meshes.Text
{
    /// <summary>
    /// Lines of text of a bitmap font, aligned on their position. The first line is centred on the position's height.
    /// </summary>
    public class TextMesh : Mesh
    {
        #region Fields

        protected BitmapFont font;
        private TextDrawProperties properties;
        private StringBuilder stringBuilder;

        #endregion

        public TextMesh(BitmapFont font, TextDrawProperties properties, int capacity)
            : this(font, properties, capacity, false)
        {
        }

        public TextMesh(BitmapFont font, TextDrawProperties properties, int capacity, bool useStringBuilder)
        {
            this.font = font;
            this.properties = properties;
            stringBuilder = new StringBuilder(capacity);
        }

        #region Properties

        public BitmapFont Font { get { return font; } }

        public StringBuilder StringBuilder { get { return stringBuilder; } }

        public string Text
        {
            get { return stringBuilder.ToString(); }
            set { stringBuilder.Length = 0; stringBuilder.Append(value); }
        }

        public float Scale { get { return properties.Scale; } set { properties.Scale = value; } }

        #endregion

        public override void Draw(Matrix world, Vector4 color)
        {
            // A trailing newline gives an empty last line that draws nothing but still takes its
            // place, and a CR before each LF is trimmed per line.
            string[] lines = Text.Split('\n');
            Vector2 position = properties.Position + Offset;
            float lineHeight = font.FontInfo.LineHeight * properties.Scale;
            for (int i = 0; i < lines.Length; i++)
            {
                // Y grows upward here, so each later line is lower by lineHeight.
                DrawLine(font, lines[i].TrimEnd('\r'), position - new Vector2(0, i * lineHeight), properties.Alignment, properties.Scale, MeshColor(color));
            }
            Renderer.Flush(world, font.Texture);
        }

        /// <summary>
        /// Adds the glyphs of a line whose vertical centre is at the point's height, aligned on the point.
        /// </summary>
        internal static void DrawLine(BitmapFont font, string line, Vector2 point, HorizontalAlignment alignment, float scale, Color color)
        {
            float width = font.MeasureString(line) * scale;
            // Left alignment starts at the point, Center starts half the measured width before it,
            // and Right a full width before it: a 40-wide line centred at X 100 starts at 80.
            float x = point.X - (alignment == HorizontalAlignment.Center ? width * 0.5f : alignment == HorizontalAlignment.Right ? width : 0);
            // The top of the line box is half a line above the point, so the point is the line's
            // vertical centre.
            float top = point.Y + font.FontInfo.LineHeight * scale * 0.5f;
            // One texel in UV units, which turns the glyph's pixel rectangle into texture
            // coordinates between 0 and 1.
            Vector2 texel = new Vector2(1f / font.FontInfo.TextureWidth, 1f / font.FontInfo.TextureHeight);
            foreach (char c in line)
            {
                BitmapFont.Glyph g;
                if (!font.CharInfo.TryGetValue(c, out g))
                    continue;
                // Glyphs with no area add no quad but still advance the pen; characters missing
                // from the font were skipped above without advancing it.
                if (g.Width > 0 && g.Height > 0)
                {
                    float left = x + g.XOffset * scale, right = left + g.Width * scale;
                    float glyphTop = top - g.YOffset * scale, bottom = glyphTop - g.Height * scale;
                    Renderer.AddQuad(new Vector3(left, bottom, 0), new Vector3(right, bottom, 0), new Vector3(right, glyphTop, 0), new Vector3(left, glyphTop, 0),
                        color, new Vector2(g.X, g.Y) * texel, new Vector2(g.X + g.Width, g.Y + g.Height) * texel);
                }
                x += g.XAdvance * scale;
            }
        }
    }
}
