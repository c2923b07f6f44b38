/*
 * While in build mode, shows a translucent preview of the selected turret on the player's current
 * cell, and hides it on cells that already hold a turret. One mesh per turret type is loaded up
 * front and swapped into a child item each update. Both base and turret are tinted white when
 * placement is allowed and red when it is not.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Quasar;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;
using RedInvasionLP.Logic.Stage;

namespace RedInvasionLP.Items.Game
{
    class TurretPreviewItem : RenderItem
    {
        private Stage stage;
        private RenderItem weapon;
        private Mesh baseMesh;
        private List<Mesh> turretMeshes = new List<Mesh>();

        public TurretPreviewItem(Stage stage)
        {
            this.stage = stage;
            this.Visible = false;

            baseMesh = new XMesh("Turrets/Base");
            baseMesh.Texture = TextureManager.LoadTexture("Models/Turrets/BaseTex");
            baseMesh.Shader = ShaderManager.Shaders["Base"];
            baseMesh.Diffuse = Vector3.One;
            baseMesh.Alpha = 0.4f;
            baseMesh.Ambient = baseMesh.Diffuse * 0.3f;
            this.addMesh(baseMesh);

            // Meshes are stored in turret type order, which the update relies on when it picks
            // turretMeshes[(int)type].
            for (int a = 0; a < (int)Turret.TurretTypes.Count; a++)
            {
                Mesh m = new XMesh("Turrets/" + Turret.TurretTypeText((Turret.TurretTypes)a));
                m.Texture = TextureManager.LoadTexture("Models/Turrets/" + Turret.TurretTypeText((Turret.TurretTypes)a) + "Tex", true);
                m.Diffuse = Vector3.One;
                m.Alpha = 0.4f;
                m.Ambient = m.Diffuse * 0.3f;

                turretMeshes.Add(m);
            }

            weapon = new RenderItem();
            this.addChild(weapon);
            // The turret model is turned half a turn about the vertical axis.
            weapon.Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.UnitY, MathHelper.Pi);
        }

        protected override void DoUpdate()
        {
            // Visibility is recomputed every update, so leaving build mode hides the preview at
            // once.
            this.Visible = stage.Player.State == Player.PlayerStates.BuildMode;

            if (this.Visible)
            {
                bool occupied = stage.Map.IsTurretPlaced(stage.Player.CurrentCell);
                if (occupied)
                    Visible = false;
                else
                {
                    Turret.TurretTypes type = stage.Player.SelectedTurretType;
                    bool canPlace = stage.Player.CanPlaceTurret(stage.Player.CurrentCell, type);

                    // Only the selected type's mesh stays attached to the child item.
                    weapon.clearMeshes();
                    Mesh m = turretMeshes[(int)type];
                    weapon.addMesh(m);

                    baseMesh.Diffuse = m.Diffuse = canPlace ? Vector3.One : Vector3.UnitX;
                    baseMesh.Ambient = m.Ambient = m.Diffuse * 0.3f;

                    // Cells are 10 world units apart, mapped onto the X-Z ground plane.
                    Vector2 pos = stage.Player.CurrentCell * 10f;
                    this.Transform.Translation = new Vector3(pos.X, 0, pos.Y);
                }
            }

            base.DoUpdate();
        }
    }
}
