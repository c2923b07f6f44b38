using Microsoft.Xna.Framework;
using Quasar.GameUtils.Game;
using Quasar.Global;
using Quasar.Input;
using Quasar.Meshes;
using Quasar.Scenes;
using Quasar.Shaders;
using Quasar.Textures;

namespace Quasar.GameUtils.Sections
{
    /// <summary>
    /// The splash screen the game opens with; it fades out, or A or Start skips it, and the main menu follows.
    /// </summary>
    public class SplashScreenSection : GameSection
    {
        public const int SectionId = 1;
        private const float Duration = 2.5f;

        /// <summary>
        /// The shader of the splash screen's picture.
        /// </summary>
        public static string Shader = "SplashScreen";

        private RenderItem splash;
        /// <summary>
        /// -1 means not started. The time is taken at the first frame rather than at construction,
        /// so loading does not eat into the fade.
        /// </summary>
        private float startTime = -1;

        public SplashScreenSection()
            : base(SectionId)
        {
        }

        protected override void initScenes()
        {
            Sized2DRectangleMesh mesh = new Sized2DRectangleMesh(new Vector2(512, 256), TextureManager.Textures["SplashScreen"]);
            mesh.Shader = ShaderManager.Shaders[Shader];
            splash = new RenderItem(mesh);
            Scene2D scene = new Scene2D();
            scene.Add(splash);
            AddScene(scene, true);
        }

        public override void MainLoop()
        {
            if (startTime < 0)
                startTime = Timer.DefaultTimer.TotalTimeSeconds;
            float time = Timer.DefaultTimer.TimeSince(startTime);
            // Fades in over the first 0.5 s and out over the last 0.5 s. At 0.25 s alpha is 0.5,
            // at 1 s it is 1, and at 2.25 s it is 0.5.
            splash.Alpha = MathHelper.Clamp(System.Math.Min(time * 2, (Duration - time) * 2), 0, 1);
            if (time >= Duration || InputManager.MenuInteract())
                BaseGame.Instance.GoToMainScreen();
            base.MainLoop();
        }
    }
}
