namespace Quasar.Meshes
{
    /// <summary>
    /// The models by name. None ships with the game: each is a cube placeholder of its own.
    /// </summary>
    public static class MeshManager
    {
        /// <summary>
        /// The size of the cube that stands for a model: about half a cell of the game's maps.
        /// </summary>
        public const float PlaceholderSize = 5;

        /// <summary>
        /// Each model is built from its name alone by this factory.
        /// </summary>
        private static ResourceDictionary<Mesh> meshes = new ResourceDictionary<Mesh>(name => new XMesh(name));

        public static ResourceDictionary<Mesh> Meshes { get { return meshes; } }
    }
}
