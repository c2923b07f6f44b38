/*
 * Holds the drawing settings of one mesh part: its textures, lit colours, alpha and two indexed
 * lists of shader parameters. The first texture and the diffuse colour with alpha have shortcut
 * properties over the same fields. Clone gives a copy whose lists can change without touching the
 * original's.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar
{
    /// <summary>
    /// How a mesh is drawn: its textures, colours, shader and the shader's parameters.
    /// </summary>
    public class Material
    {
        #region Fields

        private List<Texture2D> textures = new List<Texture2D>();
        private List<float> floatParameters = new List<float>();
        private List<Vector4> vector4Parameters = new List<Vector4>();
        /// <summary>
        /// Diffuse, ambient and alpha start at one and specular at zero, so a new material leaves
        /// an item's colour as it is when multiplied in.
        /// </summary>
        private Vector3 diffuse = Vector3.One;
        private Vector3 ambient = Vector3.One;
        private Vector3 specular = Vector3.Zero;
        private float alpha = 1;

        #endregion

        #region Properties

        public List<Texture2D> Textures { get { return textures; } }

        /// <summary>
        /// The first texture.
        /// </summary>
        public Texture2D Texture
        {
            get { return textures.Count > 0 ? textures[0] : null; }
            set
            {
                // Setting the first texture on an empty list adds it, so Textures gains one entry;
                // otherwise only slot 0 changes.
                if (textures.Count > 0)
                    textures[0] = value;
                else
                    textures.Add(value);
            }
        }

        public Vector3 Diffuse { get { return diffuse; } set { diffuse = value; } }

        public Vector3 Ambient { get { return ambient; } set { ambient = value; } }

        public Vector3 Specular { get { return specular; } set { specular = value; } }

        public float Shininess { get; set; }

        public float Alpha { get { return alpha; } set { alpha = value; } }

        public float AlphaTest { get; set; }

        public Vector4 DiffuseWithAlpha
        {
            get { return new Vector4(diffuse, alpha); }
            set { diffuse = new Vector3(value.X, value.Y, value.Z); alpha = value.W; }
        }

        /// <summary>
        /// Whether the texture's alpha is used as it is, whatever the shader.
        /// </summary>
        public bool ForcedAlpha { get; private set; }

        #endregion

        #region Parameters

        public void SetForcedAlpha(bool forced)
        {
            ForcedAlpha = forced;
        }

        public void AddFloatParameter(float value)
        {
            floatParameters.Add(value);
        }

        public void SetFloatParameter(int index, float value)
        {
            // Pads with zeros up to the index: setting index 3 on an empty list gives 0, 0, 0,
            // value.
            while (floatParameters.Count <= index)
                floatParameters.Add(0);
            floatParameters[index] = value;
        }

        public float GetFloatParameter(int index)
        {
            // An index past the end reads 0, matching the padding SetFloatParameter uses.
            return index < floatParameters.Count ? floatParameters[index] : 0;
        }

        public void AddVector4Parameter(Vector4 value)
        {
            vector4Parameters.Add(value);
        }

        #endregion

        public Material Clone()
        {
            // MemberwiseClone copies the values and refers to the same texture objects; the three
            // lists are then replaced by new ones, so adding or setting parameters on either
            // material leaves the other alone.
            Material clone = (Material)MemberwiseClone();
            clone.textures = new List<Texture2D>(textures);
            clone.floatParameters = new List<float>(floatParameters);
            clone.vector4Parameters = new List<Vector4>(vector4Parameters);
            return clone;
        }
    }
}
