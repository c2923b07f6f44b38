/*
 * A sized rectangle that also stores four border widths for its texture; the second constructor
 * places it at an offset as well.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Meshes
{
    /// <summary>
    /// A rectangle whose texture keeps its borders (left, top, right, bottom) unstretched.
    /// </summary>
    public class BorderedRectangle : Sized2DRectangleMesh
    {
        private float[] borderSizes;

        public float[] BorderSizes { get { return borderSizes; } }

        public BorderedRectangle(Texture2D texture, Vector2 size, float[] borderSizes)
            : base(size, texture)
        {
            // The array is kept as given, not copied, so changes to the caller's array show
            // through BorderSizes.
            this.borderSizes = borderSizes;
        }

        public BorderedRectangle(Texture2D texture, Vector2 size, Vector2 offset, float[] borderSizes, float[] textureBorderSizes)
            : this(texture, size, borderSizes)
        {
            Offset = offset;
        }
    }
}
