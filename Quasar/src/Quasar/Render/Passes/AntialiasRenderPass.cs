using Microsoft.Xna.Framework;

namespace Quasar.Render.Passes
{
    /// <summary>
    /// A pass into a render target of its own for a picture to be smoothed; the renderer draws it unsmoothed.
    /// </summary>
    public class AntialiasRenderPass : RenderPass2D
    {
        public AntialiasRenderPass(Vector2 size, int samples)
            : base(CreateRenderTarget(size))
        {
        }
    }
}
