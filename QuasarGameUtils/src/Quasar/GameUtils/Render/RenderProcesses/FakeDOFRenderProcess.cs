using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Render;
using Quasar.Scenes;

namespace Quasar.GameUtils.Render.RenderProcesses
{
    /// <summary>
    /// Draws a picture with the scenes added to it on top, faking a depth of field on the picture. The renderer
    /// has no depth of field: the picture is handed on sharp.
    /// </summary>
    public class FakeDOFRenderProcess : RenderProcess
    {
        public FakeDOFRenderProcess(Texture2D source)
            : base(new RenderPass2D(false))
        {
            // The picture is the first source, so scenes added after it are drawn over it.
            addSource(new PostprocessScene(source, null));
        }

        public Vector2 BaseDistance { get; set; }

        public Vector2 Aperture { get; set; }
    }
}
