/*
 * Each update, draws a two-part health bar above every damaged but still living enemy. A point
 * above the enemy is projected from the stage camera into the scene camera's space. The bar is
 * then rebuilt from scratch as a green filled part and a red missing part in one shared rectangle
 * mesh.
 */
using Microsoft.Xna.Framework;

using Quasar;
using Quasar.Elements;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game
{
    class LifeBarsItem : RenderItem
    {
        private static readonly Vector2 RectangleSize = new Vector2(48, 5);

        private Stage stage;
        private Camera stageCamera;

        private RectangleListMesh mesh;

        public LifeBarsItem(Stage stage, Camera stageCamera)
        {
            this.stage = stage;
            this.stageCamera = stageCamera;

            // Room for 256 rectangles; each bar takes two.
            mesh = new RectangleListMesh(256, TextureManager.Textures["LifebarBG"]);
            mesh.Shader = ShaderManager.Shaders["Lifebar"];
            this.addMesh(mesh);
        }

        protected override void DoUpdate()
        {
            mesh.ClearRectangles();

            foreach (Enemy e in stage.Enemies)
            {
                float lifePercent = (float)e.Health / e.MaxHealth;
                // Enemies at or above full health, and those at zero health or below, get no bar.
                if (lifePercent >= 1 || lifePercent <= 0)
                    continue;

                Vector3 projected;
                // Stage positions are 2D ground coordinates, so their Y becomes world Z, and the
                // bar sits 4 units up.
                Camera.TransformProjections(stageCamera, Scene.CurrentInstance.Camera, new Vector3(e.Position.X, 4, e.Position.Y), out projected);

                RectangleListMesh.RectangleData rd;

                rd = new RectangleListMesh.RectangleData();
                rd.Diffuse = new Vector4(0.2f, 1f, 0.2f, 1f);
                // Taking Position as a rectangle centre, the green and red parts together span the
                // 48-wide bar. At 75% life, green is 36 wide and centred 6 left; red is 12 wide
                // and centred 18 right; they meet 12 right of centre.
                rd.Position = new Vector3(projected.X - RectangleSize.X * 0.5f * (1 - lifePercent), projected.Y, 0);
                rd.Size = new Vector2(RectangleSize.X * lifePercent, RectangleSize.Y);
                rd.Rotation = 0;
                mesh.AddRectangle(ref rd);

                rd = new RectangleListMesh.RectangleData();
                rd.Diffuse = new Vector4(1f, 0.2f, 0.2f, 1f);
                rd.Position = new Vector3(projected.X + RectangleSize.X * 0.5f * lifePercent, projected.Y, 0);
                rd.Size = new Vector2(RectangleSize.X * (1 - lifePercent), RectangleSize.Y);
                mesh.AddRectangle(ref rd);
            }
            mesh.UpdateData();

            base.DoUpdate();
        }
    }
}
