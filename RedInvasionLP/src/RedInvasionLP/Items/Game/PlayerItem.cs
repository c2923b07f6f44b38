/*
 * Draws the player's cursor on the map and a range overlay that depends on what the player is
 * doing: a turret's reach while building or hovering over a turret, or the area a care package
 * would cover. The constructor builds every mesh once, and DoUpdate only repositions, resizes,
 * recolours or hides them each frame from the stage's Player state. A separate child item holds
 * the air strike row and column so the whole strip can be shown or hidden in one step. The
 * previous frame's state is kept so the target-selection voice plays only when the player enters
 * care package mode.
 */
using System;
using Quasar;
using Quasar.Textures;
using Quasar.Shaders;
using RedInvasionLP.Logic.Stage;
using Quasar.Meshes;
using RedInvasionLP.Logic;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Audios;
using Microsoft.Xna.Framework.Audio;

namespace RedInvasionLP.Items.Game
{
    class PlayerItem:RenderItem
    {
        Stage stage;
        Sized2DRectangleMesh cursorMesh;
        /// <summary>
        /// One textured square reused as the range ring in every mode; its Size is a diameter in
        /// world units, and a zero size hides it.
        /// </summary>
        Sized2DRectangleMesh turretRange;


        RenderItem airstrikeRangeItem;
        /// <summary>
        /// Holds one rectangle per highlighted cell of the air strike cross; it is filled again on
        /// each frame in air strike mode.
        /// </summary>
        RectangleListMesh airstrikeRange;

        SimpleAudio selectTargetVoice;

        /// <summary>
        /// The voice is nulled after disposal so a second Dispose call skips it.
        /// </summary>
        public override void Dispose()
        {
            if (selectTargetVoice != null)
            {
                selectTargetVoice.Dispose();
                selectTargetVoice = null;
            }

            base.Dispose();
        }

        public PlayerItem(Stage stage)
        {
            this.stage = stage;


            cursorMesh = new Sized2DRectangleMesh(new Microsoft.Xna.Framework.Vector2(10, 10), TextureManager.Textures["Cursor"]);
            cursorMesh.Shader = ShaderManager.Shaders["Simple"];
            cursorMesh.FirstMaterial.SetForcedAlpha(true);
            cursorMesh.UseXZCoords = true;
            cursorMesh.ZValue = .1f;
            addMesh(cursorMesh);

            turretRange = new Sized2DRectangleMesh(new Microsoft.Xna.Framework.Vector2(1, 1), TextureManager.Textures["TurretRange"]);
            turretRange.Shader = ShaderManager.Shaders["SimpleAdd"];
            turretRange.FirstMaterial.Diffuse = Vector3.UnitY;
            turretRange.UseXZCoords = true;
            turretRange.ZValue = .05f;
            addMesh(turretRange);

            // Capacity is map width plus height, which is enough for a full row plus a column that
            // skips the shared cell. For example, a 20x15 map needs 20 + 14 = 34 rectangles out of
            // 35.
            airstrikeRange = new RectangleListMesh(stage.Map.Definition.Size.X+stage.Map.Definition.Size.Y,TextureManager.Textures["Cursor"]);
            airstrikeRange.Shader = ShaderManager.Shaders["Simple"];
            airstrikeRange.FirstMaterial.SetForcedAlpha(true);
            airstrikeRange.UseXZCoords = true;
            airstrikeRange.ZValue = .1f;

            // Wrapping the list mesh in its own child item lets DoUpdate toggle it through Visible
            // without clearing its rectangles.
            airstrikeRangeItem = new RenderItem(airstrikeRange);
            addChild(airstrikeRangeItem);
            airstrikeRangeItem.Visible = false;

            selectTargetVoice = new SimpleAudio(SoundEffectManager.SoundEffects["Voices/SelectTarget"]);
        }

        /// <summary>
        /// Starts as ActivateCarePackageMode, so a player already in that mode on the first update
        /// hears nothing; the voice plays only on a change into that mode.
        /// </summary>
        RedInvasionLP.Logic.Stage.Player.PlayerStates lastPlayerState = Player.PlayerStates.ActivateCarePackageMode;

        protected override void DoUpdate()
        {
            // Cells are 10 world units apart, so cell (3,4) maps to (30,40), which UseXZCoords
            // places on the ground plane's X and Z.
            Vector2 v = stage.Player.CurrentCell * 10f;

            cursorMesh.Offset = v;

            // Hidden on every frame and shown again only by the AirStrike branch, so the strip
            // disappears as soon as the player leaves that mode.
            airstrikeRangeItem.Visible = false;

            // Any state without a case here leaves turretRange with the size, offset and colour it
            // had on the last frame.
            switch (stage.Player.State)
            {
                case Player.PlayerStates.BuildMode:
                    {
                        // Twice the default range gives the ring's diameter; a range of 25 gives a
                        // 50x50 square. The rotation spins it at 0.5 radians per second.
                        turretRange.Size = new Vector2(2 * GameGlobals.GetTurretDefaultRange(stage.Player.SelectedTurretType));
                        turretRange.Offset = v;
                        turretRange.Rotation = Timer.DefaultTimer.TotalTimeSeconds*.5f;

                        // The unit vectors used as RGB tint the ring green when the turret can be
                        // placed on this cell and red when it cannot.
                        if (stage.Player.CanPlaceTurret(stage.Player.CurrentCell, stage.Player.SelectedTurretType))
                        {
                            turretRange.FirstMaterial.Diffuse = Vector3.UnitY;
                        }
                        else
                        {
                            turretRange.FirstMaterial.Diffuse = Vector3.UnitX;
                        }
                    }
                    break;
                case Player.PlayerStates.Playing:
                case Player.PlayerStates.PurchaseMenu:
                     {
                        // Shows the range of a turret already standing under the cursor; on an
                        // empty cell the ring shrinks to zero, and offset and rotation keep their
                        // last values.
                        Turret t = stage.Map.GetTurret(stage.Player.CurrentCell);
                        if (t == null)
                        {
                            turretRange.Size = Vector2.Zero;
                        }
                        else
                        {
                            turretRange.Size = new Vector2(2f * t.Range);
                            turretRange.Offset = v;
                            turretRange.FirstMaterial.Diffuse = Vector3.UnitY;
                            turretRange.Rotation = Timer.DefaultTimer.TotalTimeSeconds*.5f;
                        }
                     }
                    break;
                case Player.PlayerStates.ActivateCarePackageMode:
                    if (lastPlayerState != Player.PlayerStates.ActivateCarePackageMode)
                    {
                        selectTargetVoice.Start();
                    }
                    turretRange.Offset = v;
                    // Yellow marks a care package target, which is different from the green and
                    // red build colours.
                    turretRange.FirstMaterial.Diffuse = new Vector3(1, 1, 0);
                    turretRange.Rotation = Timer.DefaultTimer.TotalTimeSeconds * .5f;
                    switch (stage.Player.CarePackageType)
                    {
                        case CarePackages.Bombardment:
                            turretRange.Size = new Vector2(2 * GameGlobals.CarePackageBombardmentRadius);
                            break;
                        case CarePackages.EMP:
                            this.turretRange.Size = new Vector2(2 * GameGlobals.CarePackageEMPRadius);
                            break;
                        case CarePackages.Experience:
                            turretRange.Size = new Vector2(2 * GameGlobals.CarePackageExperienceRadius);
                            break;
                        case CarePackages.AirStrike:
                            // An air strike has no radius: the ring is hidden and the whole row
                            // and column through the cursor are marked instead.
                            turretRange.Size = Vector2.Zero;
                            airstrikeRangeItem.Visible = true;
                            airstrikeRange.ClearRectangles();
                            RectangleListMesh.RectangleData rd =new RectangleListMesh.RectangleData();
                            rd.Diffuse = Vector4.One;
                            rd.Rotation = 0;
                            rd.Size = new Vector2(10);

                            // Lays one 10-unit square on each cell of the cursor's row, at the
                            // cursor's Z and slightly above the ground.
                            for (int i=0; i<stage.Map.Definition.Size.X; i++)
                            {
                                rd.Position = new Vector3(i*10,.1f,v.Y); 
                                airstrikeRange.AddRectangle(ref rd);
                            }
                            for (int i = 0; i < stage.Map.Definition.Size.Y; i++)
                            {
                                // Skips the cursor's own row because the row loop has already
                                // covered that cell.
                                if (i != stage.Player.CurrentCell.Y)
                                {
                                    rd.Position = new Vector3(v.X, .1f, i*10);
                                    airstrikeRange.AddRectangle(ref rd);
                                }
                            }
                            airstrikeRange.UpdateData();
                            break;

                    }
                    break;
            }

            
            lastPlayerState = stage.Player.State;

            airstrikeRange.UpdateData();
            base.DoUpdate();
        }
    }
}
