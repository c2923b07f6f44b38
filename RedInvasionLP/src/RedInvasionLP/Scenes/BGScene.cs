/*
 * Builds the menu background scene as a lazily created singleton: a 16:9 background image tinted
 * and drawn with a second sonar texture, a particle system that bursts at a random spot every few
 * seconds, and a game logo near one corner. An engine dispose handler disposes the scene and
 * clears the static, so the next Instance access builds a fresh one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Elements;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Scenes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar.Shaders;
using Quasar.Particles;
using RedInvasionLP.Logic.Stage;


namespace RedInvasionLP.Scenes 
{
    class BGScene : Scene2D
    {
        static BGScene instance;

        public static BGScene Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new BGScene();
                }
                return instance;
            }
        }

        /// <summary>
        /// Registered with the engine in the constructor; nulling instance after Dispose makes
        /// Instance rebuild the scene instead of returning a disposed one.
        /// </summary>
        private void OnDispose()
        {
            this.Dispose();
            instance = null;
        }

        ParticleSystem radar;
        float lastTime;

        private BGScene()
            : base()
        {
            Engine.RegisterDisposeHandler(OnDispose);
            
            Light light = new Light();
            light.Ambient = light.Diffuse = Vector3.One;
            light.Transform.Translation = new Vector3(10, 10, 10);
            addLight(light);


            // Height fills the GUI and width is height times 16/9, so the image keeps a 16:9
            // aspect whatever the GUI width.
            Mesh invaderImage = new Quasar.Meshes.Sized2DRectangleMesh(
                new Vector2(Engine.GUIHeight *(16f/9), Engine.GUIHeight),
                TextureManager.Textures["GUI/Background"]);


            RenderItem background = new RenderItem(invaderImage);
            background.Mesh.FirstMaterial.Textures.Add(TextureManager.Textures["Sonar"]);
            background.Mesh.Shader = ShaderManager.Shaders["MenuBGImage"];
            background.Mesh.Diffuse = new Vector3(0.73f, 0.41f, 1);
            background.Mesh.Ambient = background.Mesh.Diffuse;
            Add(background);

            radar = ParticleSystem.Load("MenuParticles");
            Add(radar);

            Texture2D gameLogoTex = Quasar.Textures.TextureManager.Textures["GameLogo"];
            Sized2DRectangleMesh gameLogoMesh = new Sized2DRectangleMesh(new Vector2(gameLogoTex.Width, gameLogoTex.Height), gameLogoTex);
            RenderItem gameLogo = new RenderItem(gameLogoMesh);
            // The logo's outer corner lands at 40% of the GUI width and height from the center.
            gameLogo.Transform.Translation = new Vector3(Engine.GUIWidth * 0.4f - gameLogoMesh.Size.X * 0.5f, Engine.GUIHeight * 0.4f - gameLogoMesh.Size.Y * 0.5f, 0);
            Add(gameLogo);
        }

        public override void Update()
        {
            // lastTime starts at 0, so the first burst waits until the timer passes 4 seconds;
            // each burst lands anywhere within plus or minus 40% of the GUI on both axes.
            if (Timer.DefaultTimer.TotalTimeSeconds - lastTime > 4)
            {
                radar.Burst(new Vector3(Engine.GUIWidth * 0.4f * GameMath.Random.NextFloat(-1f, 1f), Engine.GUIHeight * 0.4f * GameMath.Random.NextFloat(-1f, 1f), 0f));
                lastTime = Timer.DefaultTimer.TotalTimeSeconds;
            }
            base.Update();
        }
    }
}
