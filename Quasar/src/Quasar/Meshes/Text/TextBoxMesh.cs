/*
 * Wraps the text into lines that fit the box width at the box's scale, then stacks them with the
 * line spacing and places the block by the vertical alignment. Each line is drawn through
 * TextMesh.DrawLine at the horizontal alignment's edge or centre, and one flush sends all glyphs
 * with the font's page.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Quasar.Render;

namespace Quasar.Meshes.Text
{
    /// <summary>
    /// Text wrapped into a box and aligned in it. The box is centred on its position.
    /// </summary>
    public class TextBoxMesh : Mesh
    {
        #region Fields

        private BitmapFont font;
        private TextBoxDrawProperties properties;
        private StringBuilder stringBuilder;
        private float lineSpacing = 1;

        #endregion

        public TextBoxMesh(BitmapFont font, TextBoxDrawProperties properties, int capacity, bool useStringBuilder)
        {
            this.font = font;
            this.properties = properties;
            stringBuilder = new StringBuilder(capacity);
        }

        #region Properties

        public StringBuilder StringBuilder { get { return stringBuilder; } }

        public string Text
        {
            get { return stringBuilder.ToString(); }
            set { stringBuilder.Length = 0; stringBuilder.Append(value); }
        }

        public Vector2 Size { get { return properties.Size; } }

        public float LineSpacing { get { return lineSpacing; } set { lineSpacing = value; } }

        #endregion

        /// <summary>
        /// The lines of the text once wrapped at the box's width.
        /// </summary>
        private List<string> WrapLines()
        {
            List<string> lines = new List<string>();
            // Widths are measured unscaled, so the box width is divided by the scale: a 200-wide
            // box at scale 2 wraps at 100 font pixels.
            float maxWidth = properties.Size.X / properties.Scale;
            foreach (string paragraph in Text.Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.TrimEnd('\r').Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    // A word is never split, so a first word wider than the box still starts its
                    // line alone.
                    if (line.Length > 0 && font.MeasureString(candidate) > maxWidth)
                    {
                        lines.Add(line);
                        line = word;
                    }
                    else
                        line = candidate;
                }
                // Each paragraph ends a line, so an empty paragraph gives an empty line; only a
                // trailing empty line is removed below.
                lines.Add(line);
            }
            if (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
            return lines;
        }

        public override void Draw(Matrix world, Vector4 color)
        {
            List<string> lines = WrapLines();
            float lineHeight = font.FontInfo.LineHeight * properties.Scale * lineSpacing;
            Vector2 center = properties.Position + Offset;
            Vector2 half = properties.Size * 0.5f;
            float textHeight = lines.Count * lineHeight;
            // Top is the Y of the block's upper edge, with Y growing upward: Top puts it at the
            // box's top, Bottom puts the block's lower edge on the box's bottom, and anything else
            // centres the block on the box.
            float top = properties.VerticalAlignment == VerticalAlignment.Top ? center.Y + half.Y :
                properties.VerticalAlignment == VerticalAlignment.Bottom ? center.Y - half.Y + textHeight : center.Y + textHeight * 0.5f;
            float x = properties.Alignment == HorizontalAlignment.Left ? center.X - half.X :
                properties.Alignment == HorizontalAlignment.Right ? center.X + half.X : center.X;

            Color c = MeshColor(color);
            for (int i = 0; i < lines.Count; i++)
            {
                // Line i's vertical centre is half a line below its top: with lineHeight 10 and
                // top 50, the lines centre at 45, 35 and 25.
                TextMesh.DrawLine(font, lines[i], new Vector2(x, top - (i + 0.5f) * lineHeight), properties.Alignment, properties.Scale, c);
            }
            Renderer.Flush(world, font.Texture);
        }
    }
}
