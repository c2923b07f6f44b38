/*
 * Keeps a scene's elements and lights and passes update, render and dispose calls to each element.
 * Update and Render first mark the scene as Scene.CurrentInstance. Render then copies the camera's
 * matrices and the first light into the static Renderer settings and publishes a SceneRenderData
 * before any element draws, so drawing code reads this scene's state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Render;

namespace Quasar
{
    /// <summary>
    /// Elements seen through a camera and lit by lights, updated and drawn together.
    /// </summary>
    public class Scene : IDisposable
    {
        #region Fields

        private List<Element> elements = new List<Element>();
        private List<Light> lights = new List<Light>();
        private bool enabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// The scene being updated or drawn.
        /// </summary>
        public static Scene CurrentInstance { get; private set; }

        public Camera Camera { get; set; }

        /// <summary>
        /// Whether the scene is updated and drawn.
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }

        public List<Element> Elements { get { return elements; } }

        public List<Light> DefaultLights { get { return lights; } }

        /// <summary>
        /// Whether the scene is flat (drawn without depth, over what is already there).
        /// </summary>
        protected virtual bool Is2D { get { return false; } }

        #endregion

        #region Elements

        public void Add(Element element)
        {
            elements.Add(element);
        }

        public void Remove(Element element)
        {
            elements.Remove(element);
        }

        public void addLight(Light light)
        {
            lights.Add(light);
        }

        #endregion

        public virtual void Update()
        {
            CurrentInstance = this;
            // The loop runs over a copy, so an element may add or remove elements during its
            // update without breaking it.
            foreach (Element element in elements.ToArray())
                element.Update();
        }

        public virtual void Render()
        {
            CurrentInstance = this;
            // Without a camera, identity matrices are used for both view and projection.
            Renderer.View = Camera != null ? Camera.View : Matrix.Identity;
            Renderer.Projection = Camera != null ? Camera.Projection : Matrix.Identity;
            // Only the first light counts, and only when its translation is nonzero, because
            // normalizing a zero vector gives NaN components. Otherwise Renderer keeps whatever
            // light settings it held before.
            if (lights.Count > 0 && lights[0].Transform.Translation != Vector3.Zero)
            {
                Renderer.LightDirection = Vector3.Normalize(lights[0].Transform.Translation);
                // Each channel is clamped to between 0.2 and 1: ambient (0.1, 0.5, 2) becomes
                // (0.2, 0.5, 1).
                Renderer.AmbientLight = Vector3.Clamp(lights[0].Ambient, new Vector3(0.2f), Vector3.One);
            }
            // This must come after the light and camera setup; the constructor reads Camera when
            // it runs.
            SceneRenderData.CurrentRenderData = new SceneRenderData(this);
            // Is2D picks whether depth testing is off (flat scenes) or on.
            Renderer.Begin(Is2D);
            foreach (Element element in elements.ToArray())
                element.Draw(Matrix.Identity, Vector4.One);
        }

        public virtual void Dispose()
        {
            // Elements are disposed through a copy and then the list is emptied; lights and the
            // camera are left as they are.
            foreach (Element element in elements.ToArray())
                element.Dispose();
            elements.Clear();
        }
    }
}
