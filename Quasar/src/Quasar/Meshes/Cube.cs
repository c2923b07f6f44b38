/*
 * Draws an axis-aligned cube of the given edge length as one shaded quad per face, through the
 * renderer's quad batch.
 */
using Microsoft.Xna.Framework;
using Quasar.Render;

namespace Quasar.Meshes
{
    /// <summary>
    /// A solid cube around its centre, lit by the scene's light.
    /// </summary>
    public class Cube : Mesh
    {
        private static readonly Vector3[] normals = { Vector3.Up, Vector3.Down, Vector3.Left, Vector3.Right, Vector3.Forward, Vector3.Backward };

        private float size;

        /// <summary>
        /// How high the cube's centre is over the item's origin.
        /// </summary>
        protected float centerHeight;

        public Cube()
            : this(1)
        {
        }

        public Cube(float size)
        {
            this.size = size;
        }

        public override void Draw(Matrix world, Vector4 color)
        {
            Vector4 c = color * FirstMaterial.DiffuseWithAlpha;
            // This is half the edge: each face centre lies h from the centre along its normal, and
            // its corners lie h along two axes across it.
            float h = size * 0.5f;
            Vector3 center = new Vector3(0, centerHeight, 0);
            foreach (Vector3 n in normals)
            {
                // The two in-face axes must not be parallel to the normal; Up and Down use Right,
                // the side faces use Up, and the cross product gives the third axis.
                Vector3 side = n.Y != 0 ? Vector3.Right : Vector3.Up;
                Vector3 other = Vector3.Cross(n, side);
                Vector3 f = center + n * h;
                Color shade = Renderer.Shade(Vector3.TransformNormal(n, world), c);
                Renderer.AddQuad(f - side * h - other * h, f + side * h - other * h, f + side * h + other * h, f - side * h + other * h,
                    shade, Vector2.Zero, Vector2.One);
            }
            Renderer.Flush(world, Texture);
        }
    }
}
