using System;
using System.Collections.Generic;
using Quasar.Render;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// A part of the game that runs its scenes: it updates them each frame, runs its render processes, then
    /// draws its main pass onto the screen.
    /// </summary>
    public abstract class Section : IDisposable
    {
        #region Fields

        private List<Scene> scenes = new List<Scene>();
        private List<RenderProcess> extraRenderProcesses = new List<RenderProcess>();
        protected RenderPass2D mainRenderPass = new RenderPass2D(false);
        private bool initialized;

        #endregion

        public RenderPass2D MainRenderPass { get { return mainRenderPass; } }

        /// <summary>
        /// Whether the scenes and render processes are made.
        /// </summary>
        public bool Initialized { get { return initialized; } }

        /// <summary>
        /// Makes the section's scenes and render processes, once.
        /// </summary>
        public virtual void InitSection()
        {
            // Repeat calls do nothing, so scenes are never added twice.
            if (initialized)
                return;
            initScenes();
            initRenderProcesses();
            initialized = true;
        }

        protected virtual void initScenes()
        {
        }

        protected virtual void initRenderProcesses()
        {
        }

        /// <summary>
        /// Adds a scene to update, and to draw in the main pass when asked.
        /// </summary>
        public void AddScene(Scene scene, bool addToMainPass)
        {
            scenes.Add(scene);
            if (addToMainPass)
                mainRenderPass.addSource(scene);
        }

        /// <summary>
        /// Adds a render process, run before the main pass.
        /// </summary>
        public void AddExtraRenderProcess(RenderProcess renderProcess)
        {
            extraRenderProcesses.Add(renderProcess);
        }

        /// <summary>
        /// The section's work of the frame; its scenes are updated after it.
        /// </summary>
        public virtual void MainLoop()
        {
        }

        public void UpdateScenes()
        {
            // Iterates over a copy, so a scene's update can add scenes without breaking the loop.
            // Added scenes run from the next frame.
            foreach (Scene scene in scenes.ToArray())
            {
                // Disabled scenes are skipped but stay in the list.
                if (scene.Enabled)
                    scene.Update();
            }
        }

        public virtual void Render()
        {
            // Processes run in the order added, all before the main pass, so their output is ready
            // when it draws.
            foreach (RenderProcess renderProcess in extraRenderProcesses.ToArray())
                renderProcess.Render();
            mainRenderPass.Render();
        }

        /// <summary>
        /// Disposes the render processes (and the render targets they own) and lets go of the scenes, which
        /// the section that made them disposes.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (RenderProcess renderProcess in extraRenderProcesses)
                renderProcess.Dispose();
            extraRenderProcesses.Clear();
            scenes.Clear();
        }
    }
}
