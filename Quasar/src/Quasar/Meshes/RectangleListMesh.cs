/*
 * Collects rectangles into a pending list and draws only the snapshot taken by the last
 * UpdateData, so a set can be rebuilt over several calls without showing half of it. Each
 * rectangle is turned in its plane by its rotation and tinted by its own diffuse times the item's
 * colour and the material. All of them go out in one flush with the mesh's texture.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render;

namespace Quasar.Meshes
{
    /// <summary>
    /// Many rectangles of one texture, each with its own place, size, turn and colour, drawn at once.
    /// </summary>
    public class RectangleListMesh : Mesh
    {
        public struct RectangleData
        {
            public Vector3 Position;
            public Vector2 Size;
            public float Rotation;
            public Vector4 Diffuse;
        }

        private List<RectangleData> pending;
        /// <summary>
        /// Starts empty, so nothing is drawn until UpdateData is called.
        /// </summary>
        private RectangleData[] rectangles = new RectangleData[0];

        public RectangleListMesh(int capacity, Texture2D texture)
        {
            pending = new List<RectangleData>(capacity);
            Texture = texture;
        }

        /// <summary>
        /// The rectangles added since the last clear.
        /// </summary>
        public int RectangleCount { get { return pending.Count; } }

        public void ClearRectangles()
        {
            pending.Clear();
        }

        public void AddRectangle(ref RectangleData rectangle)
        {
            pending.Add(rectangle);
        }

        /// <summary>
        /// Makes the rectangles added so far the ones that are drawn.
        /// </summary>
        public void UpdateData()
        {
            // Copies the pending list, so later adds or a clear change nothing drawn until the
            // next call.
            rectangles = pending.ToArray();
        }

        public override void Draw(Matrix world, Vector4 color)
        {
            foreach (RectangleData r in rectangles)
            {
                // These are the half-size axes of the turned rectangle: at rotation 0 with size
                // (4, 2), x is (2, 0) and y is (0, 1).
                Vector2 x = new Vector2((float)Math.Cos(r.Rotation), (float)Math.Sin(r.Rotation)) * r.Size.X * 0.5f;
                Vector2 y = new Vector2(-(float)Math.Sin(r.Rotation), (float)Math.Cos(r.Rotation)) * r.Size.Y * 0.5f;
                Color c = MeshColor(color * r.Diffuse);
                Renderer.AddQuad(Corner(r.Position, -x - y), Corner(r.Position, x - y), Corner(r.Position, x + y), Corner(r.Position, y - x),
                    c, Vector2.Zero, Vector2.One);
            }
            Renderer.Flush(world, Texture);
        }

        private Vector3 Corner(Vector3 center, Vector2 d)
        {
            return UseXZCoords ? center + new Vector3(d.X, 0, d.Y) : center + new Vector3(d.X, d.Y, 0);
        }
    }
}
