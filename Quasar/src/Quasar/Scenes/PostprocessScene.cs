using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;

namespace Quasar.Scenes
{
    /// <summary>
    /// Draws a picture (a render target) over the whole screen through a post-process shader. The renderer has
    /// no shaders of its own, so the picture is drawn as it is, tinted by the material's colour.
    /// </summary>
    public class PostprocessScene : Scene2D
    {
        private Sized2DRectangleMesh postProcess;

        public Mesh PostProcess { get { return postProcess; } }

        public PostprocessScene(Texture2D texture, Shader shader)
        {
            // The mesh is sized to the whole GUI area, and in Scene2D's centred units that covers
            // the screen.
            postProcess = new Sized2DRectangleMesh(Engine.GUISize, texture);
            // The shader is only stored on the mesh.
            postProcess.Shader = shader;
            Add(new RenderItem(postProcess));
        }
    }
}
