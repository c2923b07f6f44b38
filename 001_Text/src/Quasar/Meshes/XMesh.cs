namespace Quasar.Meshes
{
    /// <summary>
    /// A model loaded by name; the game ships no models, so it is the cube placeholder.
    /// </summary>
    public class XMesh : Cube
    {
        public XMesh(string name)
            : base(MeshManager.PlaceholderSize)
        {
        }
    }
}
