/*
 * Draws blob shadows on the ground for enemies, turrets and bases, using two rectangle-list meshes
 * that each have a capacity argument of 512. The enemy shadow list is rebuilt every frame because
 * enemies move. The turret shadow list is rebuilt only at construction and on the stage's turret
 * spawn and removal events, and that list also covers every base position from the map definition.
 */
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game
{
    internal class ShadowsItem : RenderItem
    {
        Stage stage;
        RectangleListMesh shadows, turretShadows;

        public ShadowsItem(Stage stage)
        {
            this.stage = stage;

            shadows = new RectangleListMesh(512, TextureManager.Textures["blobShadow"]);
            shadows.UseXZCoords = true;

            shadows.Shader = ShaderManager.Shaders["EnemyShadow"];
            // Both meshes share the EnemyShadow shader, so turret and enemy shadows blend the same
            // way.
            shadows.FirstMaterial.SetForcedAlpha(true);

            addMesh(shadows);

            turretShadows = new RectangleListMesh(512, TextureManager.Textures["TurretShadow"]);
            turretShadows.UseXZCoords = true;

            turretShadows.Shader = ShaderManager.Shaders["EnemyShadow"];
            turretShadows.FirstMaterial.SetForcedAlpha(true);

            addMesh(turretShadows);

            // Spawn and removal share one handler because either event means the whole turret
            // shadow list is rebuilt from stage.Turrets.
            stage.OnTurretRemoved += new System.Action<Logic.Stage.Turret>(stage_OnTurretChange);
            stage.OnTurretSpawn += new System.Action<Logic.Stage.Turret>(stage_OnTurretChange);
            UpdateTurrets();
        }

        void stage_OnTurretChange(Logic.Stage.Turret obj)
        {
            UpdateTurrets();
        }

        void UpdateTurrets()
        {
            turretShadows.ClearRectangles();
            // One RectangleData struct is reused and passed by ref, so every rectangle keeps the
            // diffuse and size set here and only its position changes.
            RectangleListMesh.RectangleData shadowData = new RectangleListMesh.RectangleData();
            shadowData.Diffuse = new Vector4(1f, 1f, 1f, 0.6f);
            // The size works out to 14 units. Y 0.05 lifts the shadow just above the ground, and
            // the (7,0,4) * 0.25 = (1.75, 0, 1) shift moves it off the object's centre.
            shadowData.Size = new Vector2(10) * 1.4f;

            foreach (var turret in stage.Turrets)
            {
                shadowData.Position = new Vector3(turret.Position.X, 0.05f, turret.Position.Y) - 
                    new Vector3(7, 0, 4) * 0.25f;
                turretShadows.AddRectangle(ref shadowData);
            }

            foreach (var basePos in stage.Map.Definition.BasePositions)
            {
                // Base positions are multiplied by 10 before use, while turret positions are used
                // as they are.
                shadowData.Position = new Vector3(basePos.X * 10, 0.05f, basePos.Y * 10) - new Vector3(7, 0, 4) * 0.25f;
                turretShadows.AddRectangle(ref shadowData);
            }

            turretShadows.UpdateData();
        }

        protected override void DoUpdate()
        {
            RectangleListMesh.RectangleData shadowData = new RectangleListMesh.RectangleData();
            shadowData.Diffuse = new Vector4(1f, 1f, 1f, 0.6f);

            // since we're rebuilding the mesh every frame, we
            // don't really need to bother with updating it in a single
            // frame.
            shadows.ClearRectangles();
            foreach (var enemy in stage.Enemies)
            {
                // Enemy shadows are 10 units across, and boss shadows are 1.75 times larger at
                // 17.5 units.
                shadowData.Size = new Vector2((enemy.IsBoss ? 1.75f : 1) * 10);
                shadowData.Position = new Vector3(enemy.Position.X, 0.05f, enemy.Position.Y);

                shadows.AddRectangle(ref shadowData);
            }

            shadows.UpdateData();
            base.DoUpdate();
        }
    }
}
