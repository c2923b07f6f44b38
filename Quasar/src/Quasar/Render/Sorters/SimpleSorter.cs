namespace Quasar.Render.Sorters
{
    /// <summary>
    /// Draws the meshes handed to it in the order they come, material by material.
    /// </summary>
    public class SimpleSorter
    {
        private static SimpleSorter instance = new SimpleSorter();

        public static SimpleSorter Instance { get { return instance; } }

        /// <summary>
        /// Meshes are drawn at once, with nothing queued or reordered: one RenderMaterial call per
        /// material, in list order.
        /// </summary>
        public void Add(Mesh mesh, Transform motion)
        {
            for (int i = 0; i < mesh.Materials.Count; i++)
                mesh.RenderMaterial(motion, i);
        }
    }
}
