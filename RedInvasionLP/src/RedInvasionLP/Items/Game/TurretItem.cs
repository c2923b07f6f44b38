/*
 * Shows one turret on the map as a fixed base with a separate weapon model that rises out of the
 * ground after creation and then turns. The constructor picks meshes, textures, shaders and a
 * muzzle point by turret type, and it subscribes to the turret's shoot and upgrade events. Those
 * events drive particle bursts at the muzzle and the upgrade bar shader values on the base.
 * DoUpdate handles the rise animation, radar spin or aiming toward the last enemy shot, a solar
 * plant's resource gauge and a pulsing tint that grows with the amplifier count. Dispose removes
 * the event handlers so the turret no longer calls into a disposed item.
 */
using System;
using RedInvasionLP.Logic.Stage;
using Quasar;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Particles;
using Quasar.Shaders;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Microsoft.Xna.Framework.Graphics;

namespace RedInvasionLP.Items.Game
{
    class TurretItem:RenderItem
    {
        private Turret turret;
        public Turret Turret { get { return turret; } }

        private RenderItem weapon;
        private float creationTime;
        private Mesh baseMesh;
        private ParticleSystem shotParticles;
        /// <summary>
        /// Muzzle marker. Because it is a child of the weapon, its world position follows the
        /// weapon's rise and rotation.
        /// </summary>
        private Element shotPosition;

        public TurretItem(Turret turret, ParticleSystem shotParticles)
        {
            this.turret = turret;
            this.shotParticles = shotParticles;


            // The turret's 2D map position becomes world X and Z at ground height.
            Transform.Translation = new Vector3(turret.Position.X, 0, turret.Position.Y);

            baseMesh = new XMesh("Turrets/Base");
            baseMesh.Texture = TextureManager.LoadTexture("Models/Turrets/BaseTex");
            // Only non-solar bases get the second bar texture and the TurretBase shader. The two
            // float parameters added below are the bar values that refreshUpgradePanel writes.
            if (!turret.IsSolarPlant)
            {
                baseMesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture("Models/Turrets/BaseBarTex"));
                baseMesh.Shader = ShaderManager.Shaders["TurretBase"];
            }
            else
            {
                baseMesh.Shader = ShaderManager.Shaders["EnergyBase"];
            }
            baseMesh.Diffuse = Vector3.One;
            baseMesh.Ambient = Vector3.One;            
            baseMesh.FirstMaterial.Shininess = 20;
            baseMesh.FirstMaterial.Specular = Vector3.One;
            baseMesh.FirstMaterial.AddFloatParameter(0);
            baseMesh.FirstMaterial.AddFloatParameter(0);
            addMesh(baseMesh);

            shotPosition = new Element();


            Mesh m = new XMesh("Turrets/" + Turret.TurretTypeText(turret.TurretType));
            // Only the Stock weapon material gets an extra float parameter.
            if (turret.TurretType == Turret.TurretTypes.Stock)
                m.FirstMaterial.AddFloatParameter(0);
            // Model and texture paths come from the type text, as "Turrets/<type>" and
            // "Models/Turrets/<type>Tex".
            m.Texture = TextureManager.LoadTexture("Models/Turrets/" + Turret.TurretTypeText(turret.TurretType)+"Tex",true);
            m.Shader = ShaderManager.Shaders["Turret"];

            // Reset to the weapon origin first; the Energy case changes only the shader, so its
            // muzzle stays at zero.
            shotPosition.Transform.Translation = Vector3.Zero;
            switch (turret.TurretType)
            {
                case Turret.TurretTypes.AntiAir:
                    shotPosition.Transform.Translation = new Vector3(0, 6f, -2f);
                    break;
                case Turret.TurretTypes.Flak:
                    shotPosition.Transform.Translation = new Vector3(0, 6f, -2);
                    break;
                case Turret.TurretTypes.Artillery:
                    shotPosition.Transform.Translation = new Vector3(0, 7f, -4f);
                    break;
                case Turret.TurretTypes.Cannon:
                    shotPosition.Transform.Translation = new Vector3(0, 6.0f, -4f);
                    break;
                case Turret.TurretTypes.Bazooka:
                    shotPosition.Transform.Translation = new Vector3(0, 6.0f, -4f);
                    break;
                case Turret.TurretTypes.Freeze:
                    shotPosition.Transform.Translation = new Vector3(0, 6.56f, 0f);
                    break;
                case Turret.TurretTypes.Gatling:
                    shotPosition.Transform.Translation = new Vector3(0, 6.0f, -4f);
                    break;
                case Turret.TurretTypes.Energy:
                    m.Shader = ShaderManager.Shaders["EnergyTurret"];
                    break;
                case Turret.TurretTypes.Radar:
                    shotPosition.Transform.Translation = new Vector3(0, 7.6f, 1.55f);
                    break;
                default:
                    shotPosition.Transform.Translation = new Vector3(0, 5f, -4f);
                    break;
            }
            
            m.Diffuse = Vector3.One;
            m.Ambient = Vector3.One;
            m.FirstMaterial.Specular = Vector3.One;
            m.FirstMaterial.Shininess = 20;

            weapon = new RenderItem(m);
            addChild(weapon);

            weapon.addChild(shotPosition);

            // The weapon starts 5 units below the base, and DoUpdate raises it to zero.
            weapon.Transform.Translation = new Vector3(0, -5f, 0);

            // Start time for the rise animation in DoUpdate.
            creationTime = Timer.DefaultTimer.TotalTimeSeconds;

            turret.OnShoot += new Action<Turret>(turret_OnShoot);
            turret.OnUpgrade += new Action<Turret>(turret_OnUpgrade);
            // The upgrade-available event is also routed to turret_OnUpgrade; both refresh the
            // bar, and the call below sets its first state.
            turret.OnUpgradeAvailable += new Action<Turret>(turret_OnUpgrade);

            refreshUpgradePanel();
        }


        /// <summary>
        /// Maps an upgrade level to the fraction of the bar texture to fill. Any value not listed
        /// returns a full bar.
        /// </summary>
        private float getTextureProgress(Turret.TurretUpgradeLevel level)
        {
            switch (level)
            {
                case Turret.TurretUpgradeLevel.Stock: return 0;
                case Turret.TurretUpgradeLevel.Level1: return .27f;
                case Turret.TurretUpgradeLevel.Level2: return .39f;
                case Turret.TurretUpgradeLevel.Level3: return .61f;
                case Turret.TurretUpgradeLevel.Level4: return .73f;
                case Turret.TurretUpgradeLevel.Level5: return 1;
            }

            return 1.0f;
        }

        /// <summary>
        /// Parameter 0 shows the current level. Parameter 1 shows the same level, or the next one
        /// when an upgrade can be applied. At Level2 both are 0.39; with an upgrade available,
        /// parameter 1 becomes Level3's 0.61.
        /// </summary>
        private void refreshUpgradePanel()
        {
            if (!turret.IsSolarPlant)
            {
                float progress = getTextureProgress(turret.UpgradeLevel);
                this.baseMesh.FirstMaterial.SetFloatParameter(1, progress);
                this.baseMesh.FirstMaterial.SetFloatParameter(0, progress);

                if (turret.CanApplyUpgrades)
                {
                    // The next level index is clamped to 0..5, so the top level maps to itself
                    // instead of going past the last case.
                    this.baseMesh.FirstMaterial.SetFloatParameter(1, getTextureProgress((Turret.TurretUpgradeLevel)GameMath.Clamp(0, 5, 1 + (int)turret.UpgradeLevel)));
                }
            }
        }

        void turret_OnUpgradeAvailable(Turret obj)
        {
            refreshUpgradePanel();
        }

        void turret_OnUpgrade(Turret obj)
        {
            refreshUpgradePanel();
        }

        public override void Dispose()
        {
            // Removing with new delegate instances still works, because delegates compare equal by
            // target and method.
            turret.OnShoot -= new Action<Turret>(turret_OnShoot);
            turret.OnUpgrade -= new Action<Turret>(turret_OnUpgrade);
            turret.OnUpgradeAvailable -= new Action<Turret>(turret_OnUpgrade);
            base.Dispose();
        }

        void turret_OnShoot(Turret obj)
        {
            // Stock, Radar and Amplifier turrets give no muzzle burst; all other types burst at
            // the muzzle's current world position.
            if (turret.TurretType != Turret.TurretTypes.Stock && turret.TurretType != Turret.TurretTypes.Radar && turret.TurretType != Turret.TurretTypes.Amplifier)
                shotParticles.Burst(shotPosition.Transform.WorldTranslation);
        }



        protected override void DoUpdate()
        {
            if (turret.IsSolarPlant)
            {
                // Feeds the solar plant's gathered share, from 0 to 1, into the weapon shader.
                weapon.Mesh.FirstMaterial.SetFloatParameter(0, turret.GatherableResources / (float)Logic.GameGlobals.SolarPlantMaxResources);
            }

            // While the weapon is still below the base it only rises and does not turn.
            if (weapon.Transform.Translation.Y < 0)
            {
                float timeInterval = Timer.DefaultTimer.TotalTimeSeconds - creationTime;

                // Elapsed time, clamped to 0..1, moves the weapon from -5 to 0 over one second;
                // after 0.5 s it sits at -2.5.
                weapon.Transform.Translation = Vector3.Lerp(new Vector3(0, -5f, 0), Vector3.Zero, GameMath.Clamp(0f, 1f, timeInterval));
            }
            else if (turret.TurretType == RedInvasionLP.Logic.Stage.Turret.TurretTypes.Radar)
            {
                // Adds the frame interval in radians about Up on each frame, so the radar turns at
                // 1 radian per second.
                weapon.Transform.Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Up, turret.Stage.Timer.LastIntervalSeconds);
            }
            else if (turret.TurretType != RedInvasionLP.Logic.Stage.Turret.TurretTypes.Stock && turret.TurretType != RedInvasionLP.Logic.Stage.Turret.TurretTypes.Freeze)
            {
                //Update the turret
                float angle = GameMath.VectorAngle(turret.LastEnemyShotPos - turret.Position);
                // The map angle toward the last enemy shot is turned into a yaw about Up with a
                // quarter-turn offset. Lerping by three times the frame interval eases the turn;
                // at 60 fps that moves about 5% of the way on each frame.
                weapon.Transform.Rotation = Quaternion.Lerp(weapon.Transform.Rotation, Quaternion.CreateFromAxisAngle(Vector3.Up, -angle - (float)Math.PI / 2), turret.Stage.Timer.LastIntervalSeconds * 3.0f);
            }

            //Update turret amplifier-color
            {
                // The amplifier count divided by 4 is the factor from 1 down to 0, so more
                // amplifiers mean less green and blue in the tint.
                float v = GameMath.InterpolateClamp(1f, 0f, turret.AmplifierCount / 4.0f);
                // The sine maps the blend to 0..1 with a period of about 3.14 s, so the weapon
                // pulses between white and the reddened tint.
                weapon.Diffuse = Vector3.Lerp(Vector3.One, new Vector3(1, v, v), 0.5f+0.5f*(float) Math.Sin(turret.Stage.Timer.TotalTimeSeconds * 2));
            }

            base.DoUpdate();
        }

    }
}
