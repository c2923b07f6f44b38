/*
 * Runs the "Final" shader as a post-process pass over the given texture. Each update eases float
 * parameter 0 toward 0 while the stage is playable and toward 1 otherwise. Without a stage the
 * parameter keeps its initial 0.
 */
using Quasar.Scenes;
using Quasar.Elements;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Global;
using Quasar.Shaders;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Scenes
{
    class FinalScene : PostprocessScene
    {
        Stage stage;
        Camera gameCamera;

        public FinalScene(Camera gameCamera, Texture2D texture, Stage stage) : base(texture, ShaderManager.Shaders["Final"])
        {
            this.stage = stage;
            this.gameCamera = gameCamera;
            // Parameters are addressed by position, so the float added here is the one Update
            // reads and writes as index 0.
            PostProcess.Material.AddVector4Parameter(Vector4.Zero);
            PostProcess.Material.AddFloatParameter(0);
        }

        public FinalScene(Camera gameCamera, Texture2D texture) : this(gameCamera, texture, null)
        {
        }

        public Vector4 Color
        {
            set
            {
                PostProcess.Material.DiffuseWithAlpha = value;
            }
        }

        public override void Update()
        {
            if(stage != null)
            {
                PostProcess.Material.SetFloatParameter(0, GameMath.Damping(PostProcess.Material.GetFloatParameter(0), stage.IsInPlayableState ? 0 : 1, 0.95f));
            }
            base.Update();
        }
    }
}
