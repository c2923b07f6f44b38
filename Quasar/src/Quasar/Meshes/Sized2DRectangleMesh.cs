using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Render;

namespace Quasar.Meshes
{
    /// <summary>
    /// A textured rectangle of a given size, centred on its offset and turned by its rotation.
    /// </summary>
    public class Sized2DRectangleMesh : Mesh
    {
        private Vector2 size;

        public Vector2 Size { get { return size; } set { size = value; } }

        /// <summary>
        /// The angle of the rectangle in its plane, in radians.
        /// </summary>
        public float Rotation { get; set; }

        public Sized2DRectangleMesh(Vector2 size, Texture2D texture)
        {
            this.size = size;
            Texture = texture;
        }

        /// <summary>
        /// An untextured rectangle of a colour.
        /// </summary>
        public Sized2DRectangleMesh(Vector2 size, Vector3 color)
            : this(size, (Texture2D)null)
        {
            // Diffuse is set on the first material, which the base constructor has already made.
            Diffuse = color;
        }

        /// <summary>
        /// A rectangle that fills the layout box.
        /// </summary>
        public Sized2DRectangleMesh(Layout2D.LayoutData layout, Texture2D texture)
            : this(layout.size, texture)
        {
            Offset = layout.position;
        }

        public override void Draw(Matrix world, Vector4 color)
        {
            // A rectangle with a zero side adds nothing and skips the flush as well.
            if (size.X == 0 || size.Y == 0)
                return;
            // These are the half axes turned by Rotation. Size (4, 2) at rotation 0 gives (2, 0)
            // and (0, 1), and at π/2 the width lies along Y.
            Vector2 x = new Vector2((float)Math.Cos(Rotation), (float)Math.Sin(Rotation)) * size.X * 0.5f;
            Vector2 y = new Vector2(-(float)Math.Sin(Rotation), (float)Math.Cos(Rotation)) * size.Y * 0.5f;
            Vector2 c = Offset;
            // The corners go round from the unturned bottom left, with texture coordinates
            // spanning the whole texture from 0 to 1.
            Renderer.AddQuad(Point(c - x - y), Point(c + x - y), Point(c + x + y), Point(c - x + y), MeshColor(color), Vector2.Zero, Vector2.One);
            Renderer.Flush(world, Texture);
        }

        private Vector3 Point(Vector2 p)
        {
            return PlanePoint(p.X, p.Y);
        }
    }
}
