namespace Quasar.Meshes
{
    /// <summary>
    /// A model loaded by name; the game ships no models, so it is the cube placeholder, standing on its base.
    /// </summary>
    public class XMesh : Cube
    {
        public XMesh(string name)
            : base(MeshManager.PlaceholderSize)
        {
            // Half the cube's edge, so the cube stands on its base instead of on its centre.
            centerHeight = MeshManager.PlaceholderSize * 0.5f;
        }
    }
}
