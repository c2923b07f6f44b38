/*
 * Value types that carry the placement of text for TextMesh and TextBoxMesh, with the alignment
 * enums both use; the shorter constructors fill in scale 1 and position zero.
 */
using Microsoft.Xna.Framework;
using Quasar.Global;

namespace Quasar.Meshes.Text
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        /// <summary>
        /// Middle is another name for Center with the same value, so code comparing against Center
        /// also matches Middle.
        /// </summary>
        Middle = Center
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>
    /// How a line of text is drawn: its scale, where it is and how it is aligned there.
    /// </summary>
    public struct TextDrawProperties
    {
        /// <summary>
        /// Multiplies the font's pixel sizes into drawing units.
        /// </summary>
        public float Scale;
        /// <summary>
        /// This is the point the lines are aligned on; for TextMesh, the first line's vertical
        /// centre sits at its height.
        /// </summary>
        public Vector2 Position;
        public HorizontalAlignment Alignment;

        public TextDrawProperties(float scale, Vector2 position, HorizontalAlignment alignment)
        {
            Scale = scale;
            Position = position;
            Alignment = alignment;
        }

        public TextDrawProperties(HorizontalAlignment alignment)
            : this(1, Vector2.Zero, alignment)
        {
        }

        public TextDrawProperties(float scale, HorizontalAlignment alignment)
            : this(scale, Vector2.Zero, alignment)
        {
        }

        public TextDrawProperties(Vector2 position, HorizontalAlignment alignment)
            : this(1, position, alignment)
        {
        }
    }

    /// <summary>
    /// How text is drawn in a box: the box, the scale, and the alignment of the lines in it.
    /// </summary>
    public struct TextBoxDrawProperties
    {
        public HorizontalAlignment Alignment;
        public VerticalAlignment VerticalAlignment;
        /// <summary>
        /// The full width and height of the box, which is centred on Position; wrapping uses
        /// Size.X.
        /// </summary>
        public Vector2 Size;
        public Vector2 Position;
        /// <summary>
        /// Divides the wrap width, and multiplies glyph sizes and line height.
        /// </summary>
        public float Scale;

        public TextBoxDrawProperties(HorizontalAlignment alignment, Vector2 size, float scale, VerticalAlignment verticalAlignment, Vector2 position)
        {
            Alignment = alignment;
            VerticalAlignment = verticalAlignment;
            Size = size;
            Position = position;
            Scale = scale;
        }

        public TextBoxDrawProperties(HorizontalAlignment alignment, Vector2 size, float scale, VerticalAlignment verticalAlignment)
            : this(alignment, size, scale, verticalAlignment, Vector2.Zero)
        {
        }

        /// <summary>
        /// Takes the box from a layout's size and position.
        /// </summary>
        public TextBoxDrawProperties(HorizontalAlignment alignment, Layout2D.LayoutData layout, float scale, VerticalAlignment verticalAlignment)
            : this(alignment, layout.size, scale, verticalAlignment, layout.position)
        {
        }
    }
}
