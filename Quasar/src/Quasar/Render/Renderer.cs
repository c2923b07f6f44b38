using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Textures;

namespace Quasar.Render
{
    /// <summary>
    /// Draws the meshes' triangles with MonoGame's BasicEffect, with the camera of the scene being drawn.
    /// </summary>
    public static class Renderer
    {
        #region Fields

        private static BasicEffect effect;
        /// <summary>
        /// The batch collects vertices until Flush draws them and clears the list.
        /// </summary>
        private static List<VertexPositionColorTexture> vertices = new List<VertexPositionColorTexture>();
        /// <summary>
        /// This array is reused between flushes; it only grows and never shrinks.
        /// </summary>
        private static VertexPositionColorTexture[] data = new VertexPositionColorTexture[0];

        #endregion

        #region Properties

        public static Matrix View = Matrix.Identity;
        public static Matrix Projection = Matrix.Identity;

        /// <summary>
        /// The direction light comes from, for the solid meshes of 3D scenes, and the light that is always there.
        /// </summary>
        public static Vector3 LightDirection = Vector3.Normalize(new Vector3(-1, 2, 1));
        public static Vector3 AmbientLight = new Vector3(0.45f);

        #endregion

        /// <summary>
        /// The effect everything is drawn with.
        /// </summary>
        public static BasicEffect Effect
        {
            get
            {
                GraphicsDevice device = Engine.Device;
                // The effect is rebuilt when the device changes, since an effect only works on the
                // device it was made on.
                if (effect == null || effect.GraphicsDevice != device)
                {
                    effect = new BasicEffect(device);
                    effect.VertexColorEnabled = true;
                    // Texturing is always on; untextured draws get the white placeholder, so only
                    // the vertex colour shows.
                    effect.TextureEnabled = true;
                }
                return effect;
            }
        }

        /// <summary>
        /// Sets the device up for drawing a 2D scene (no depth) or a 3D one.
        /// </summary>
        public static void Begin(bool is2D)
        {
            GraphicsDevice device = Engine.Device;
            // Colours are not premultiplied: the alpha scales the incoming colour.
            device.BlendState = BlendState.NonPremultiplied;
            // 2D scenes neither test nor write depth, so later draws cover earlier ones.
            device.DepthStencilState = is2D ? DepthStencilState.None : DepthStencilState.Default;
            // No culling, so a quad shows whichever way it faces.
            device.RasterizerState = RasterizerState.CullNone;
            // Clamping keeps a tile's edge pixels from sampling the opposite side of the texture.
            device.SamplerStates[0] = SamplerState.LinearClamp;
        }

        /// <summary>
        /// Adds a vertex to the batch of triangles that Flush draws.
        /// </summary>
        public static void AddVertex(Vector3 position, Color color, Vector2 uv)
        {
            vertices.Add(new VertexPositionColorTexture(position, color, uv));
        }

        /// <summary>
        /// Adds a quad of four corners (in order around it) with the whole texture on it.
        /// </summary>
        public static void AddQuad(Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color color, Vector2 uvMin, Vector2 uvMax)
        {
            // The quad becomes two triangles, a-b-c and a-c-d. Texture v grows downwards, so
            // corner a, at the bottom, takes uvMax.Y.
            AddVertex(a, color, new Vector2(uvMin.X, uvMax.Y));
            AddVertex(b, color, new Vector2(uvMax.X, uvMax.Y));
            AddVertex(c, color, new Vector2(uvMax.X, uvMin.Y));
            AddVertex(a, color, new Vector2(uvMin.X, uvMax.Y));
            AddVertex(c, color, new Vector2(uvMax.X, uvMin.Y));
            AddVertex(d, color, new Vector2(uvMin.X, uvMin.Y));
        }

        /// <summary>
        /// Draws the triangles added since the last flush with the texture (white when null).
        /// </summary>
        public static void Flush(Matrix world, Texture2D texture)
        {
            if (vertices.Count == 0)
                return;

            GraphicsDevice device = Engine.Device;
            BasicEffect effect = Effect;
            effect.World = world;
            effect.View = View;
            effect.Projection = Projection;
            effect.Texture = texture ?? TextureManager.Placeholder;

            int count = vertices.Count;
            if (data.Length < count)
                data = new VertexPositionColorTexture[count];
            vertices.CopyTo(data);
            // The list is cleared before the alpha check, so a fully transparent batch is dropped
            // instead of carried into the next flush.
            vertices.Clear();
            byte maxAlpha = 0, minAlpha = 255;
            for (int i = 0; i < count; i++)
            {
                VertexPositionColorTexture vertex = data[i];
                maxAlpha = System.Math.Max(maxAlpha, vertex.Color.A);
                minAlpha = System.Math.Min(minAlpha, vertex.Color.A);
            }
            // Every vertex is fully transparent, so nothing is drawn.
            if (maxAlpha == 0)
                return;

            // what can be seen through does not hide what is drawn after it
            DepthStencilState depth = device.DepthStencilState;
            // If any vertex is partly transparent, depth is still tested but not written. This
            // only applies when the scene uses the default depth state.
            if (minAlpha < 255 && depth == DepthStencilState.Default)
                device.DepthStencilState = DepthStencilState.DepthRead;
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                // The vertices form triangles of three each; a quad's six vertices make 2
                // triangles.
                device.DrawUserPrimitives(PrimitiveType.TriangleList, data, 0, count / 3);
            }
            // The caller's depth state is restored for the next flush.
            device.DepthStencilState = depth;
        }

        /// <summary>
        /// The shade of a face of a solid mesh lit by the light of the scene.
        /// </summary>
        public static Color Shade(Vector3 worldNormal, Vector4 color)
        {
            // Light is the cosine between the face and the light; faces turned away from the light
            // get 0.
            float light = MathHelper.Clamp(Vector3.Dot(Vector3.Normalize(worldNormal), LightDirection), 0, 1);
            // Ambient plus direct light, scaled so that full light reaches 1. With ambient 0.45, a
            // lit face gets 0.45 + 0.55 = 1 and an unlit face gets 0.45. Only AmbientLight.X sets
            // the scale.
            Vector3 rgb = new Vector3(color.X, color.Y, color.Z) * (AmbientLight + new Vector3(light * (1 - AmbientLight.X)));
            return new Color(new Vector4(Vector3.Clamp(rgb, Vector3.Zero, Vector3.One), MathHelper.Clamp(color.W, 0, 1)));
        }
    }
}
