/*
 * Renders one stage enemy as a 3D mesh and keeps it in step with its logic object every frame. The
 * constructor picks a mesh and texture by spawn behavior, attaches the enemy shader with two extra
 * textures and three float parameters, and sets the initial facing and scale. DoUpdate maps the
 * enemy's 2D position onto the X/Z plane, adds hover or bob height, damps the yaw toward the
 * movement direction and adds a behavior-dependent roll wobble. It then drives the shader
 * parameters and alpha from frozen, EMP, visibility and death state, and shrinks the model as it
 * nears the base.
 */
using System;
using Quasar;
using Quasar.Global;
using Microsoft.Xna.Framework;
using Quasar.Textures;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Elements;


namespace RedInvasionLP.Items.Game
{
    class EnemyItem : RenderItem
    {
        RedInvasionLP.Logic.Stage.Enemy enemy;
        public RedInvasionLP.Logic.Stage.Enemy Enemy
        {
            get { return enemy; }
        }
        public EnemyItem(RedInvasionLP.Logic.Stage.Enemy enemy)
        {
            this.enemy = enemy;
            // Random phase added to the wobble sine, so enemies spawned in the same frame do not
            // wobble in sync.
            randomTimeOffset = GameMath.Random.NextFloat(GameMath.Pi * 20);
            // Phase for the height bob, and the start of the first-second white flash that flying
            // enemies get in DoUpdate.
            creationTime = enemy.Stage.Timer.TotalTimeSeconds;
            
            Mesh mesh;

            // Any behavior without its own case, including Standard, falls to the default mesh.
            switch (enemy.SpawnData.Behavior)
            {
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.Fast:
                    mesh = MeshManager.Meshes["Enemies/Fast"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/FastTex");
                    break;
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.FlyingLight:
                    mesh = MeshManager.Meshes["Enemies/FlyingLight"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingLightTex");
                    break;
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.FlyingArmored:
                    mesh = MeshManager.Meshes["Enemies/FlyingArmored"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingArmoredTex");
                    break;
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.FlyingHeavy:
                    mesh = MeshManager.Meshes["Enemies/FlyingHeavy"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/FlyingHeavyTex");
                    break;
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.Bike:
                    mesh = MeshManager.Meshes["Enemies/Bike"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/BikeTex");
                    break;
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.Civilian:
                    mesh = MeshManager.Meshes["Enemies/Civilian"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/CivilianTex");
                    break;
                case RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.Hard:
                    mesh = MeshManager.Meshes["Enemies/Hard"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/HardTex");
                    break;
                default:
                    mesh = MeshManager.Meshes["Enemies/Standard"].Clone();
                    mesh.Texture = TextureManager.LoadTexture("Models/Enemies/StandardTex");
                    break;
            }
            mesh.Shader = ShaderManager.Shaders["Enemy"];
            // Texture slots and the three float parameters below are read by the Enemy shader by
            // position; DoUpdate sets parameters 0, 1 and 2 by index, so the order of these adds
            // must not change.
            mesh.FirstMaterial.Textures.Add(TextureManager.LoadTexture("Models/ForceFieldTex"));
            mesh.FirstMaterial.Textures.Add(TextureManager.Textures["Sonar"]);
            mesh.FirstMaterial.AddFloatParameter(0); //0 // ShouldBeWhite
            mesh.FirstMaterial.AddFloatParameter(0); //1 // TimeInAnimation
            mesh.FirstMaterial.AddFloatParameter(0); //2 // IsCloakingIn
            mesh.Diffuse = Vector3.One;
            mesh.Ambient = mesh.Diffuse;
            mesh.FirstMaterial.Specular = Vector3.One;
            mesh.FirstMaterial.Shininess = 20;
            this.addMesh(mesh);
            
            // Converts the 2D speed direction into a yaw around the up axis; DoUpdate uses the
            // same formula as its damping target, so the first frame starts already facing the
            // right way.
            currentRotation = -GameMath.VectorAngle(enemy.CurrentSpeed) + GameMath.PiOver2;

            Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, currentRotation);
            // Bosses draw at 1.75 times size; the near-base shrink in DoUpdate reapplies the same
            // factor.
            Transform.Scale = new Vector3(enemy.IsBoss ? 1.75f : 1);

        }

        /// <summary>
        /// randomTimeOffset phases the roll wobble, creationTime phases the bob and times the
        /// flash, and currentRotation holds the smoothed yaw between frames.
        /// </summary>
        float randomTimeOffset;
        float creationTime;

        float currentRotation;
        
        protected override void DoUpdate()
        {

            // Shader animation time runs at a fifth of stage time, e.g. 10 seconds gives 2.
            Mesh.FirstMaterial.SetFloatParameter(1, Enemy.Stage.Timer.TotalTimeSeconds / 5);
            Vector3 pos = new Vector3(enemy.Position.X, 0, enemy.Position.Y);
            
            // flying height
            if(enemy.IsFlying)
            {
                if(enemy.SpawnData.Behavior == RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.FlyingLight) {    
                    // Light flyers hover at 10 ± 2, scaled by distance to base times 0.05 clamped
                    // to 0..1: at distance 20 or more full height, at 10 half (5 ± 1), at 0 on the
                    // ground, so they descend as they arrive.
                    pos.Y += (10 + 2f * (float)Math.Sin(creationTime + Timer.DefaultTimer.TotalTimeSeconds )) 
                        * GameMath.Clamp( 0,1,enemy.DistanceToBase *0.05f); 
                }
                else
                {
                    // Other flyers use the same descent but bob only ± 0.5 at a quarter of the
                    // speed.
                    pos.Y += (10 + 0.5f * (float)Math.Sin(creationTime + Timer.DefaultTimer.TotalTimeSeconds/4)) 
                        * GameMath.Clamp(0,1,enemy.DistanceToBase*0.05f); 
                }

            }
            else
            {
                // Ground units bob between 0 and 0.07 at five times time speed.
                pos.Y += (0.035f + 0.035f*(float)Math.Sin(creationTime + 5 * Timer.DefaultTimer.TotalTimeSeconds));
            }

            // The yaw below eases toward the speed direction by a factor of 1 - 4 × frame seconds
            // clamped to 0.5..1, e.g. about 0.93 at 60 fps, so turns are spread over several
            // frames.
            Transform.Translation = pos;


            // update rotation
            currentRotation = GameMath.AngleDamping(currentRotation,
                -GameMath.VectorAngle(enemy.CurrentSpeed) + GameMath.PiOver2, GameMath.Clamp(0.5f, 1f,
                    1 - Enemy.Stage.Timer.LastIntervalSeconds * 4));

            //fly wobble
            if (enemy.IsFlying)
            {
                if (enemy.SpawnData.Behavior == RedInvasionLP.Logic.Stage.Enemy.EnemyBehavior.FlyingLight)
                {
                    // Light flyers roll ± 0.25 rad at twice stage time; the roll is multiplied
                    // after the yaw quaternion.
                    Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, currentRotation) *
                          Quaternion.CreateFromAxisAngle(Vector3.Forward, (float)Math.Sin(randomTimeOffset + enemy.Stage.Timer.TotalTimeSeconds * 2) * 0.25f);
                }
                else
                {
                    // Other flyers roll a gentler ± 0.15 rad at stage-time speed.
                    Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, currentRotation) *
                  Quaternion.CreateFromAxisAngle(Vector3.Forward, (float)Math.Sin(randomTimeOffset + enemy.Stage.Timer.TotalTimeSeconds * 1) * 0.15f);
                }                
            }
            else
            {
                // slight wobble :P
                Transform.Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, currentRotation) *
                        Quaternion.CreateFromAxisAngle(Vector3.Forward, (float)Math.Sin(randomTimeOffset + enemy.Stage.Timer.TotalTimeSeconds * 4) * 0.025f);
            }

            if (enemy.IsAlive)
            {
                // Parameter 0 is held at 1 while frozen, under EMP, or during a flyer's first
                // second after creation.
                if (enemy.IsFrozen || enemy.IsAffectedByEMP || (Enemy.IsFlying && enemy.Stage.Timer.TotalTimeSeconds - creationTime < 1))
                {
                    Mesh.FirstMaterial.SetFloatParameter(0, 1);
                }
                else
                {
                    // Otherwise it eases back toward 0 at a rate of 10 × frame seconds, so the
                    // white fades instead of cutting off.
                    Mesh.FirstMaterial.SetFloatParameter(0, Mesh.FirstMaterial.GetFloatParameter(0).Interpolate(0, Enemy.Stage.Timer.LastIntervalSeconds * 10));

                }

                // Alpha and parameter 2 move in opposite directions by 0.1 per update: a hidden
                // enemy heads to alpha 0 and parameter 2 at 1.
                Alpha = Alpha.Interpolate(enemy.IsVisible ? 1 : 0, 0.1f);

                Mesh.FirstMaterial.SetFloatParameter(2, Mesh.FirstMaterial.GetFloatParameter(2).Interpolate(enemy.IsVisible ? 0 : 1, 0.1f));
            }
            else
            {
                // Dead enemies clear both effects and fade linearly from alpha 1, reaching 0 when
                // TimeSince reports 500.
                Mesh.FirstMaterial.SetFloatParameter(0, 0);
                Mesh.FirstMaterial.SetFloatParameter(2, 0);
                float soft = (Enemy.Stage.Timer.TimeSince(Enemy.DeathTime) / 500f);

                Alpha = 1 - soft;
                Diffuse = Vector3.One;
            }
            if (enemy.DistanceToBase < 5)
            {
                // Within 5 of the base, scale is 0.2 × distance times the boss factor, e.g.
                // distance 2.5 gives 0.5, or 0.875 for a boss; scale is only written here and in
                // the constructor, so it keeps its last value if the distance rises again.
                Transform.Scale = new Vector3((enemy.IsBoss ? 1.75f : 1) * enemy.DistanceToBase * 0.2f);                
            }
            // Base update runs last so it sees this frame's transform, alpha and parameters.
            base.DoUpdate();
        }

    }
}
