using System;
using Microsoft.Xna.Framework.Graphics;

namespace Quasar.Render
{
    /// <summary>
    /// A step of a section's drawing that runs before its main pass: a pass that draws scenes into a render target,
    /// whose picture later steps or scenes use.
    /// </summary>
    public class RenderProcess : IDisposable
    {
        private RenderPass2D finalRenderPass;
        private bool enabled = true;
        /// <summary>
        /// Only an owned target is disposed with the process; a target that came in with the pass
        /// belongs to the caller.
        /// </summary>
        private bool ownsRenderTarget;

        public RenderProcess(RenderPass2D renderPass)
        {
            finalRenderPass = renderPass;
        }

        /// <summary>
        /// A process that draws the scene into the render target, which it disposes with itself.
        /// </summary>
        public RenderProcess(RenderTarget2D renderTarget, Scene scene)
            : this(new RenderPass2D(renderTarget))
        {
            ownsRenderTarget = true;
            finalRenderPass.addSource(scene);
        }

        public RenderPass2D FinalRenderPass { get { return finalRenderPass; } }

        public RenderTarget2D RenderTarget { get { return finalRenderPass.RenderTarget; } }

        public bool Enabled { get { return enabled; } set { enabled = value; } }

        /// <summary>
        /// Draws into the render target; an owned one is disposed with the process.
        /// </summary>
        public void SetRenderTarget(RenderTarget2D renderTarget, bool owned)
        {
            // The previous target is left as it is, even if the process owned it.
            finalRenderPass.RenderTarget = renderTarget;
            ownsRenderTarget = owned;
        }

        public void addSource(Scene scene)
        {
            finalRenderPass.addSource(scene);
        }

        public virtual void Render()
        {
            // A disabled process draws nothing, and its target keeps its last picture.
            if (enabled)
                finalRenderPass.Render();
        }

        public virtual void Dispose()
        {
            // Disposing also disables the process, so a later Render draws nothing. Because
            // ownership is dropped, a second Dispose disposes nothing.
            enabled = false;
            if (ownsRenderTarget && RenderTarget != null)
                RenderTarget.Dispose();
            ownsRenderTarget = false;
        }
    }
}
