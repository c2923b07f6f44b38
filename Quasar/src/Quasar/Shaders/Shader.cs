using Quasar.Render;

namespace Quasar.Shaders
{
    /// <summary>
    /// A shader by name. The renderer draws every mesh with MonoGame's BasicEffect, so a shader only names its look;
    /// drawn directly, it is the BasicEffect in vertex colours.
    /// </summary>
    public class Shader
    {
        private string name;

        public string Name { get { return name; } }

        public Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Sets the effect up for drawing in the transform's world; then ApplyPass each pass and draw.
        /// </summary>
        public void BeginRender(Transform motion, Material material)
        {
            // The world is the transform's full world matrix; view and projection come from the
            // scene being drawn.
            Renderer.Effect.World = motion.WorldMatrix;
            Renderer.Effect.View = Renderer.View;
            Renderer.Effect.Projection = Renderer.Projection;
            // Texturing stays off until EndRender, so vertex colours draw plainly. Without
            // EndRender, later Flush calls draw untextured too.
            Renderer.Effect.TextureEnabled = false;
        }

        public int PassNumber(Material material)
        {
            // The number of passes of the BasicEffect's current technique.
            return Renderer.Effect.CurrentTechnique.Passes.Count;
        }

        public void ApplyPass(int pass)
        {
            Renderer.Effect.CurrentTechnique.Passes[pass].Apply();
        }

        public void EndRender()
        {
            // This turns texturing back on, which Renderer.Flush relies on.
            Renderer.Effect.TextureEnabled = true;
        }
    }
}
