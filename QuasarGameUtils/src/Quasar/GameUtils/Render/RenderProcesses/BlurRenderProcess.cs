using Microsoft.Xna.Framework.Graphics;
using Quasar.Render;
using Quasar.Scenes;

namespace Quasar.GameUtils.Render.RenderProcesses
{
    /// <summary>
    /// Blurs a picture by the amount of Blur into its render target. The renderer has no blur: the picture is
    /// handed on unchanged.
    /// </summary>
    public class BlurRenderProcess : RenderProcess
    {
        public BlurRenderProcess(Texture2D source)
            : base(new RenderPass2D(false))
        {
            // The picture is the pass's only source, and Blur changes nothing in what is drawn.
            addSource(new PostprocessScene(source, null));
        }

        public float Blur { get; set; }
    }
}
