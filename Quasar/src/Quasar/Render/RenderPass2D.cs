using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Render.Sorters;

namespace Quasar.Render
{
    /// <summary>
    /// Draws scenes, in the order they were added, into a render target or (without one) onto the screen.
    /// </summary>
    public class RenderPass2D
    {
        #region Fields

        /// <summary>
        /// Scenes are drawn in this order; a scene added twice is drawn twice.
        /// </summary>
        private List<Scene> sources = new List<Scene>();
        private RenderTarget2D renderTarget;

        #endregion

        #region Properties

        public RenderTarget2D RenderTarget { get { return renderTarget; } set { renderTarget = value; } }

        public bool MustClearColor { get; set; }

        public bool MustClearDepth { get; set; }

        public Color BackgroundColor { get; set; }

        #endregion

        /// <summary>
        /// A pass onto the screen; it clears it first when asked to.
        /// </summary>
        public RenderPass2D(bool mustClear)
        {
            // One flag sets both clears. Set either one afterwards to clear only colour or only
            // depth.
            MustClearColor = MustClearDepth = mustClear;
            BackgroundColor = Color.Black;
        }

        public RenderPass2D(RenderTarget2D renderTarget)
            : this(false)
        {
            // A pass into a target clears nothing unless asked to. Its target keeps its contents,
            // so this pass draws over them.
            this.renderTarget = renderTarget;
        }

        #region Sources

        public void addSource(Scene scene)
        {
            sources.Add(scene);
        }

        public void addSource(Scene scene, SimpleSorter sorter)
        {
            addSource(scene);
        }

        /// <summary>
        /// Removes the scenes of the pass.
        /// </summary>
        public void Clear()
        {
            sources.Clear();
        }

        #endregion

        public virtual void Render()
        {
            GraphicsDevice device = Engine.Device;
            // A null target draws onto the back buffer. The clear below acts on whichever target
            // is set here.
            device.SetRenderTarget(renderTarget);
            if (MustClearColor || MustClearDepth)
            {
                // The flags are combined: colour only gives Target, and both give Target |
                // DepthBuffer.
                ClearOptions options = (MustClearColor ? ClearOptions.Target : 0) | (MustClearDepth ? ClearOptions.DepthBuffer : 0);
                // Depth resets to 1, the far plane, and stencil resets to 0.
                device.Clear(options, BackgroundColor, 1, 0);
            }
            foreach (Scene scene in sources)
            {
                // A disabled scene stays in the list and is skipped until it is enabled again.
                if (scene.Enabled)
                    scene.Render();
            }
        }

        #region Render targets

        /// <summary>
        /// A render target of the back buffer's size.
        /// </summary>
        public static RenderTarget2D CreateRenderTarget()
        {
            return CreateRenderTarget(Engine.BackBufferSize);
        }

        public static RenderTarget2D CreateRenderTarget(Vector2 size)
        {
            // The size is truncated to whole pixels. The target has no mipmaps and no
            // multisampling, and Depth24 lets 3D scenes depth-test. PreserveContents keeps the
            // picture when the target is set again.
            return new RenderTarget2D(Engine.Device, (int)size.X, (int)size.Y, false, SurfaceFormat.Color, DepthFormat.Depth24,
                0, RenderTargetUsage.PreserveContents);
        }

        #endregion
    }
}
