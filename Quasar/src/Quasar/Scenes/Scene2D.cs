using Microsoft.Xna.Framework;
using Quasar.Elements;
using Quasar.Global;

namespace Quasar.Scenes
{
    /// <summary>
    /// A flat scene in GUI units: the origin at the centre of the screen, Y going up.
    /// </summary>
    public class Scene2D : Scene
    {
        private class GUICamera : Camera
        {
            public GUICamera()
            {
                // The view is GUIWidth by GUIHeight, centred on the origin. Anything between -1000
                // and 1000 in depth stays visible.
                projection = Matrix.CreateOrthographic(Engine.GUIWidth, Engine.GUIHeight, -1000, 1000);
            }
        }

        public Scene2D()
        {
            Camera = new GUICamera();
        }

        protected override bool Is2D { get { return true; } }
    }
}
