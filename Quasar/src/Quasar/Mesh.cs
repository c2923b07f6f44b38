using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render;
using Quasar.Shaders;

namespace Quasar
{
    /// <summary>
    /// Geometry with a material. A mesh builds its triangles in the space of the item that draws it.
    /// </summary>
    public abstract class Mesh
    {
        #region Fields

        protected List<Material> materials = new List<Material>();
        protected Shader shader;
        private Vector2 offset;

        #endregion

        protected Mesh()
        {
            // Every mesh starts with one material, so materials[0] exists for FirstMaterial and
            // the colour properties unless the list is emptied through Materials.
            materials.Add(new Material());
        }

        #region Properties

        public List<Material> Materials { get { return materials; } }

        public Material FirstMaterial { get { return materials[0]; } }

        public Material Material { get { return materials[0]; } }

        public Texture2D Texture { get { return FirstMaterial.Texture; } set { FirstMaterial.Texture = value; } }

        public Shader Shader { get { return shader; } set { shader = value; } }

        public Vector3 Diffuse { get { return FirstMaterial.Diffuse; } set { FirstMaterial.Diffuse = value; } }

        public Vector3 Ambient { get { return FirstMaterial.Ambient; } set { FirstMaterial.Ambient = value; } }

        public float Alpha { get { return FirstMaterial.Alpha; } set { FirstMaterial.Alpha = value; } }

        /// <summary>
        /// Where the mesh lies in its item, in the item's plane.
        /// </summary>
        public virtual Vector2 Offset { get { return offset; } set { offset = value; } }

        /// <summary>
        /// Whether the mesh lies flat on the ground (X and Z) instead of facing the camera plane (X and Y).
        /// </summary>
        public bool UseXZCoords { get; set; }

        /// <summary>
        /// The height of a flat mesh over its plane.
        /// </summary>
        public float ZValue { get; set; }

        #endregion

        /// <summary>
        /// Turns a point of the mesh's plane into the item's space.
        /// </summary>
        protected Vector3 PlanePoint(float x, float y)
        {
            // In flat mode the plane's y becomes Z and ZValue lifts the point on Y. For example,
            // (2, 3) with ZValue 1 gives (2, 1, 3) here and (2, 3, 1) otherwise.
            return UseXZCoords ? new Vector3(x, ZValue, y) : new Vector3(x, y, ZValue);
        }

        /// <summary>
        /// The colour of the mesh drawn by an item of the given colour.
        /// </summary>
        protected Color MeshColor(Vector4 color)
        {
            // The colours are multiplied channel by channel. For example, item colour (1, 1, 1,
            // 0.5) with diffuse (1, 0, 0) and alpha 1 gives (1, 0, 0, 0.5). The result is clamped
            // to 0..1 before packing.
            Vector4 c = color * FirstMaterial.DiffuseWithAlpha;
            return new Color(Vector4.Clamp(c, Vector4.Zero, Vector4.One));
        }

        /// <summary>
        /// Draws the mesh in the world of its item. A mesh that renders itself material by material gets its
        /// Render called, which hands it to the scene's sorter.
        /// </summary>
        public virtual void Draw(Matrix world, Vector4 color)
        {
            // The world matrix is wrapped in a transform, so a mesh that only overrides Render
            // still draws through this method.
            Transform motion = new Transform();
            motion.Matrix = world;
            Render(motion);
        }

        public virtual void Render(Transform motion)
        {
        }

        /// <summary>
        /// Draws the part of the mesh of one material.
        /// </summary>
        public virtual void RenderMaterial(Transform motion, int material)
        {
        }

        public virtual void Dispose()
        {
        }

        public virtual Mesh Clone()
        {
            // Materials are cloned one by one so the clone's colours can change without touching
            // the original. The shader stays shared, and the offset is copied by value.
            Mesh clone = (Mesh)MemberwiseClone();
            clone.materials = new List<Material>();
            foreach (Material material in materials)
                clone.materials.Add(material.Clone());
            return clone;
        }
    }
}
