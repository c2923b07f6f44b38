/*
 * Holds an ordered list of meshes and draws each non-null one with the world matrix and colour it
 * is given. OwnColor tints an incoming colour by the diffuse colour and alpha, and the mesh list
 * can be changed through addMesh, clearMeshes or the Meshes list itself.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar
{
    /// <summary>
    /// An element that draws meshes, tinted by its diffuse colour and alpha.
    /// </summary>
    public class RenderItem : Element
    {
        #region Fields

        private List<Mesh> meshes = new List<Mesh>();
        private Vector3 diffuse = Vector3.One;
        private Vector3 ambient = Vector3.One;
        private float alpha = 1;

        #endregion

        #region Constructors

        public RenderItem()
        {
        }

        public RenderItem(Mesh mesh)
        {
            // A null mesh leaves the list empty, so Mesh returns null instead of the list holding
            // a null entry.
            if (mesh != null)
                addMesh(mesh);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The first mesh, or null.
        /// </summary>
        public Mesh Mesh { get { return meshes.Count > 0 ? meshes[0] : null; } }

        /// <summary>
        /// This is the live list, not a copy, so changes made through it change what DrawOwn draws.
        /// </summary>
        public List<Mesh> Meshes { get { return meshes; } }

        public Vector3 Diffuse { get { return diffuse; } set { diffuse = value; } }

        public Vector3 Ambient { get { return ambient; } set { ambient = value; } }

        public float Alpha { get { return alpha; } set { alpha = value; } }

        #endregion

        #region Meshes

        public void addMesh(Mesh mesh)
        {
            meshes.Add(mesh);
        }

        public void clearMeshes()
        {
            meshes.Clear();
        }

        #endregion

        protected override Vector4 OwnColor(Vector4 color)
        {
            // This is a component-wise product: colour (1, 0.5, 0.5, 1) with diffuse (0.5, 1, 1)
            // and alpha 0.5 gives (0.5, 0.5, 0.5, 0.5).
            return color * new Vector4(diffuse, alpha);
        }

        protected override void DrawOwn(Matrix world, Vector4 color)
        {
            foreach (Mesh mesh in meshes)
            {
                // Null entries can still arrive through the public Meshes list; they are skipped.
                if (mesh != null)
                    mesh.Draw(world, color);
            }
        }
    }
}
