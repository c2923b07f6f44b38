using Quasar.Elements;
using Quasar.Render.Sorters;

namespace Quasar.Render
{
    /// <summary>
    /// What the scene being drawn draws with: the scene, its camera and the sorter of its meshes.
    /// </summary>
    public class SceneRenderData
    {
        /// <summary>
        /// Scene.Render sets this for each scene it draws; it keeps the last scene until the next
        /// one is drawn.
        /// </summary>
        public static SceneRenderData CurrentRenderData { get; set; }

        public SceneRenderData(Scene scene)
        {
            Scene = scene;
            // The camera is read once, so changing Scene.Camera later doesn't change this.
            Camera = scene.Camera;
            Sorter = SimpleSorter.Instance;
        }

        public Scene Scene { get; private set; }

        public Camera Camera { get; private set; }

        public SimpleSorter Sorter { get; private set; }
    }
}
